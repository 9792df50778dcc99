/*
 * Shows one bracket segment by setting the attached Image's sprite to match a block position, or
 * clearing it for undefined.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class RollingQueueBracket : MonoBehaviour
{
    public Sprite startSprite, midSprite, endSprite, soloSprite;

    private Image _image;
    private void Awake()
    {
        // Cached here, so Initialize must not run before Awake.
        _image = GetComponent<Image>();
    }

    public void Initialize(RollingQueueLineData.BlockPosition blockPosition)
    {
        switch (blockPosition)
        {
            case RollingQueueLineData.BlockPosition.undefined:
            _image.sprite = null;
            break;
            case RollingQueueLineData.BlockPosition.start:
            _image.sprite = startSprite;
            break;
            case RollingQueueLineData.BlockPosition.mid:
            _image.sprite = midSprite;
            break;
            case RollingQueueLineData.BlockPosition.end:
            _image.sprite = endSprite;
            break;
            case RollingQueueLineData.BlockPosition.solo:
            _image.sprite = soloSprite;
            break;
        }
    }
}
