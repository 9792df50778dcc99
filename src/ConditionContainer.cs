/*
 * Each frame, even in the editor, moves the referenced rect to x = indentation × this object's
 * sibling index and keeps its y. For example, 20 at index 2 gives 40.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ConditionContainer : MonoBehaviour
{
    public float indentation;

    [Header("References")]
    public RectTransform rectTransformToIndent;

    // Update is called once per frame
    void Update()
    {
        rectTransformToIndent.anchoredPosition = new Vector2(indentation * transform.GetSiblingIndex(), rectTransformToIndent.anchoredPosition.y);
    }
}
