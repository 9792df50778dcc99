/*
 * Fades a single subtitle Text in and out through static calls, using DOTween. Awake stores the
 * latest awakened instance in a static property, so DoDialog and FadeDialog need one to have woken
 * first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SubtitleController : MonoBehaviour
{
    static SubtitleController instance { get; set; }

    [SerializeField] Text subtitleText;
    [SerializeField] float fadeTime;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        subtitleText.DOFade(0.0f, 0.0f);
    }

    public static void DoDialog(string text)
    {
        instance.subtitleText.text = text;
        // Stops any running fade so it can't fight the new one.
        instance.subtitleText.DOKill();
        instance.subtitleText.DOFade(1.0f, instance.fadeTime);
    }

    public static void FadeDialog()
    {
        instance.subtitleText.DOKill();
        instance.subtitleText.DOFade(0.0f, instance.fadeTime);
    }
}
