/*
 * Fades its CanvasGroup in or out over 1.2 s and raises the static OnExpand or OnCollapse events
 * whenever the Expanded state changes.
 */
using UnityEngine;
using DG.Tweening;

public class CanvasGroupDisplay : MonoBehaviour
{
    private bool _expanded = true;

    /// <summary>
    /// These events are static, so they fire for a change on any instance.
    /// </summary>
    public static System.Action OnExpand;

    public static System.Action OnCollapse;

    public bool Expanded
    {
        get
        {
            return _expanded;
        }
        set
        {
            if (value != _expanded)
            {
                _expanded = value;
                
                var cg = GetComponent<CanvasGroup>();
                cg.DOFade(_expanded ? 1 : 0, 1.2f);

                if (_expanded)
                {
                    OnExpand?.Invoke();
                }
                else
                {
                    OnCollapse?.Invoke();
                }
            }
        }
    }

    [ContextMenu("Toggle Expand (Debug)")]
    private void DebugExpandToggle()
    {
        Expanded = !Expanded;
    }

    private void Start()
    {
        // _expanded already starts true, so this causes no fade or event.
        Expanded = true;
    }
}
