/*
 * Draws one minimap entry in a UI stack, shrinking its size, alpha and font by how far it sits
 * from the last sibling. Draw creates an empty RectTransform placeholder under a layout parent.
 * Each Update sizes that placeholder, then eases this object toward the placeholder's position and
 * size. A new stack position waits delayAnimations seconds before the targets move, except during
 * the first ignoreDelayTime seconds. DestroyMe detaches the entry and tweens it down and out
 * before destroying it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapDrawer : MonoBehaviour
{
    [Header("Tweak Parameters")]
    public float baseScaling;
    public float downScaleFactor;
    public float transparancyFactor;
    public int defaultFontSize;
    public int fontSizeDecrement = 5;
    public string parameterColorCode = "fba243";

    [Header("References")]
    public RawImage rawImage;
    public CanvasGroup canvasGroup;
    public Text nameText;
    private RectTransform rectTransform;
    private MiniMapTexture miniMapTexture;

    [Header("Animations")]
    public float delayAnimations = 0.1f;
    public float ignoreDelayTime = 0.5f;
    public float lerpSpeed = 0.35f;
    public float fadeTime = 0.5f;
    public float fadeDistance = 100f;
    private float newIndexTimer;
    private float timeSinceInstantiated;
    private int inverseIndex = -1;

    private float currentScale;
    private Vector2 size;
    private RectTransform targetTransform;
    private Vector2 sizeTarget;
    private Vector3 positionTarget;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        timeSinceInstantiated += Time.deltaTime;
        if (targetTransform)
        {
            UpdateSize();
        }
    }

    private void UpdateSize()
    {
        // Is 0 for the last child and grows toward the first; with 4 children, sibling index 1
        // gives 4 - 1 - 1 = 2.
        int inverseIndex = transform.parent.childCount - 1 - transform.GetSiblingIndex();
        // With downScaleFactor 0.8 and baseScaling 1, index 2 gives 0.64 times the texture size.
        currentScale = Mathf.Pow(downScaleFactor, inverseIndex) * baseScaling;

        targetTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, miniMapTexture.Height * currentScale);
        targetTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, miniMapTexture.options.width * currentScale);

        // New entries copy the placeholder every frame at first, so they take their place without
        // the delay.
        if (timeSinceInstantiated < ignoreDelayTime)
        {
            this.inverseIndex = inverseIndex;
            UpdateTarget();
        }

        // A changed index must persist for longer than delayAnimations before the targets move,
        // and the timer resets whenever the indices match again.
        if (this.inverseIndex != inverseIndex)
        {
            newIndexTimer += Time.deltaTime;
            if (newIndexTimer > delayAnimations)
            {
                this.inverseIndex = inverseIndex;
                UpdateTarget();
            }
        }
        else
        {
            newIndexTimer = 0;
        }

        Vector3 pos = transform.position;
        // Only x and height are eased; y and width jump straight to their targets.
        pos.x = Mathf.Lerp(pos.x, positionTarget.x, lerpSpeed);
        pos.y = positionTarget.y;
        transform.position = pos;

        size = Vector2.Lerp(size, sizeTarget, lerpSpeed);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeTarget.x);

        Color rawColor = rawImage.color;
        // Alpha and font size use the index already applied, not the current sibling position.
        rawColor.a = Mathf.Pow(transparancyFactor, this.inverseIndex);
        rawImage.color = rawColor;

        // Drops by fontSizeDecrement per step, for example 20 - 5 * 2 = 10.
        nameText.fontSize = defaultFontSize - fontSizeDecrement * this.inverseIndex;
    }

    public void Draw(string title, string parameters, MiniMapTexture tex, Transform positionParent)
    {
        miniMapTexture = tex;
        rawImage.enabled = true;
        rawImage.texture = miniMapTexture.texture2D;

        // The placeholder takes this object's place in positionParent's layout and copies its
        // anchors and pivot so their positions line up.
        targetTransform = new GameObject().AddComponent<RectTransform>();
        targetTransform.SetParent(positionParent, false);
        targetTransform.anchorMax = rectTransform.anchorMax;
        targetTransform.anchorMin = rectTransform.anchorMin;
        targetTransform.pivot = rectTransform.pivot;
        targetTransform.SetSiblingIndex(transform.GetSiblingIndex());

        nameText.text = title + " <color=#" + parameterColorCode + ">" + parameters + "</color>";
        // Runs here as well so the entry is sized in the same frame it is drawn.
        UpdateSize();
    }

    private void UpdateTarget()
    {
        positionTarget = targetTransform.position;
        sizeTarget = targetTransform.sizeDelta;
    }

    public void SetCurrentLine(int newCurrentLine)
    {
        // Calls are ignored until Draw has supplied a texture.
        if (miniMapTexture != null)
        {
            miniMapTexture.SetCurrentLine(newCurrentLine);
        }
    }

    public void Clear()
    {
        rawImage.enabled = false;
    }

    public void DestroyMe()
    {
        baseScaling = 0;
        // Moving to the grandparent takes the entry out of the stack while keeping its world
        // position.
        transform.SetParent(transform.parent.parent, true);
        // Once the placeholder is gone, Update's targetTransform check fails, so the easing stops
        // and the tween takes over.
        DestroyImmediate(targetTransform.gameObject);

        StartCoroutine(DestroyOnSmall());
    }

    private System.Collections.IEnumerator DestroyOnSmall()
    {
        canvasGroup.DOFade(0, fadeTime);
        // The fade and the downward move both run for fadeTime, and the object is destroyed when
        // the move completes.
        yield return transform.DOMoveY(transform.position.y - fadeDistance, fadeTime).WaitForCompletion();
        Destroy(gameObject);
    }
}
