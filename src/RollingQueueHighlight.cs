/*
 * After a delay, sweeps the highlight image linearly from -xExtremes to +xExtremes over the
 * duration, while a coroutine tints it along the gradient each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class RollingQueueHighlight : MonoBehaviour
{
    public float xExtremes;
    public Gradient colorOverTime;
    public float duration,delay;
    private RectTransform rectTransform;
    Image image;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<Image>();
        // Starts at the gradient's end colour, which is its resting look before any sweep.
        image.color = colorOverTime.Evaluate(1.0f);
    }

    public void DoHightlight()
    {
        StartCoroutine(DoHighlightCr());
    }

    IEnumerator DoHighlightCr()
    {
        yield return new WaitForSeconds(delay);
        rectTransform.anchoredPosition = new Vector2(-xExtremes, rectTransform.anchoredPosition.y);
        // DOTween moves the position; the loop below only drives the colour, with elapsed/duration
        // running from 0 up to just under 1.
        rectTransform.DOAnchorPosX(xExtremes, duration).SetEase(Ease.Linear);
        for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
        {
            image.color = colorOverTime.Evaluate(elapsed / duration);
            yield return null;
        }
    }
}
