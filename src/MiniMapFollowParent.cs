/*
 * Makes a RectTransform trail its parent's position and size, easing 10% of the way toward each
 * every frame after Start has snapped it into place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapFollowParent : MonoBehaviour
{
    private Vector2 position;

    private Vector2 size;

    private RectTransform parentRectTransform;

    private RectTransform rectTransform;

    private void Awake()
    {
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Snaps again after one frame so a parent position set during the first frame is used.
    /// </summary>
    private IEnumerator Start()
    {
        position = transform.parent.position;
        transform.position = position;
        yield return null;
        position = transform.parent.position;
        transform.position = position;
    }
    private void LateUpdate()
    {
        position = Vector3.Lerp(position, transform.parent.position, 0.1f);
        transform.position = position;
        // The size starts at zero and is never snapped, so it grows in from nothing: after one
        // frame it is 10% of the parent's size.
        size = Vector2.Lerp(size, parentRectTransform.sizeDelta, 0.1f);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }
}
