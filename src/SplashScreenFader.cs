/*
 * Covers the screen with opaque black at load; a build then fades it out over 1.2 seconds after a
 * 1-second delay, while the editor clears it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SplashScreenFader : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Image>().color = new Color(0, 0, 0, 1);
    }
    void Start ()
    {
        if (Application.isEditor)
        {
            GetComponent<Image>().color = new Color(0, 0, 0, 0);
            return;
        }
        GetComponent<Image>().DOFade(0, 1.2f).SetDelay(1f);
    }
}
