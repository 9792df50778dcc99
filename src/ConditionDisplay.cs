/*
 * Shows one control-flow block as a colored bar. Its text follows the line's evaluated code and
 * its position eases toward its container's indented rect. Initialize must run before the first
 * Update, because Update reads the container and the block. SetToFalse fades the bar out and then
 * destroys both the bar and its container.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionDisplay : MonoBehaviour
{
    public float fadeTime;

    [Header("Colors")]
    public Color colorTrue;
    public Color colorFalse;
    public Color colorNeutral;
    public Color colorFaded;
    public Color colorFadedText;

    [Header("References")]
    public Text text;
    
    ConditionContainer container;
    BlockData blockData;
    bool isTrue;
    Image backgroundImage;

    private void Awake()
    {
        backgroundImage = GetComponent<Image>();
    }

    private IEnumerator Start()
    {
        yield return null;
        // After one frame, snaps y to the container's rect and leaves x to the slide in Update.
        transform.position = new Vector2(transform.position.x, container.rectTransformToIndent.position.y);
    }

    public void Initialize(BlockData blockData, ConditionContainer container)
    {
        text.text = blockData.lineData.GetUnevaluatedCode();

        if(blockData.additionalText != null)
        {
            text.text += " :: " + blockData.additionalText;
        }

        this.blockData = blockData;
        this.container = container;

        backgroundImage.color = colorFaded;

        // Do, loop and while blocks fade to the true color right away; if-type and other blocks
        // fade to neutral.
        if(blockData.type == BlockType.doThings || blockData.type == BlockType.loop || blockData.type == BlockType.whileLoop)
        {
            backgroundImage.DOColor(colorTrue, fadeTime);
        }
        else
        {
            backgroundImage.DOColor(colorNeutral, fadeTime);
        }

        // Starts 100 units left of the target so the bar slides in from the left.
        transform.position = container.rectTransformToIndent.position - Vector3.right * 100;
    }

    private void Update()
    {
        // Covers 10% of the remaining distance each frame (100 units off becomes 90, then 81), so
        // the slide eases out and its speed depends on the frame rate.
        transform.position = Vector2.Lerp(transform.position, container.rectTransformToIndent.position, 0.1f);

        if(blockData != null && blockData.lineData != null)
        {
            // The text is rebuilt every frame, keeping the additionalText suffix set in Initialize.
            text.text = blockData.lineData.GetEvaluatedCode() + (blockData.additionalText != null ? " :: " + blockData.additionalText : string.Empty);
        }
    }

    public void SetToFalse()
    {
        isTrue = false;
        StartCoroutine(Destroy());
    }

    IEnumerator Destroy()
    {
        text.DOColor(colorFadedText, fadeTime);

        // Loop-like blocks flash the false color for half of fadeTime and fade out over the other
        // half; other blocks use the whole fadeTime to fade.
        if (blockData.type == BlockType.doThings || blockData.type == BlockType.loop || blockData.type == BlockType.whileLoop)
        {
            yield return backgroundImage.DOColor(colorFalse, fadeTime / 2).WaitForCompletion();
            yield return backgroundImage.DOColor(colorFaded, fadeTime / 2).WaitForCompletion();
        }
        else
        {
            yield return backgroundImage.DOColor(colorFaded, fadeTime).WaitForCompletion();
        }

        // The container is destroyed along with the bar, which removes the whole indented row.
        Destroy(container.gameObject);
        Destroy(gameObject);
    }
}
