/*
 * Shows the positions available to one body part as faded text options and follows the player's
 * current position for that part. Start builds the option objects, then runs a first transition.
 * After that, Update recolours the options every frame and starts a new transition whenever the
 * position changes. TransisionTo fades and scales the options with DOTween and slides the holder
 * so the chosen option lines up with the body text. SetPointerLineTarget rotates and stretches a
 * line toward a point on the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BodyPartOverlayUI : MonoBehaviour
{
    [SerializeField]
    private BodyPart part;

    [SerializeField]
    private Text bodyPartText;

    [SerializeField]
    private RectTransform optionTextsHolder;

    [SerializeField]
    private RectTransform bodyPosTextHolder;

    [SerializeField]
    private RectTransform pointerLine;

    [SerializeField]
    private List<Position> positions;

    [SerializeField]
    private GameObject optionTextScenePrefab;

    [SerializeField]
    private Color fadedColor = Color.grey;

    [SerializeField]
    private Color selectedColor = Color.yellow;

    /// <summary>
    /// Both dictionaries are filled by RefreshOptions and share the same Position keys.
    /// </summary>
    private Dictionary<Position, CanvasGroup> positionCanvases = new Dictionary<Position, CanvasGroup>();

    private Dictionary<Position, Text> positionTexts = new Dictionary<Position, Text>();

    private Position oldPosition = Position.Undefined;

    public BodyPart Part => part;

    private IEnumerator Start()
    {
        RefreshOptions();

        // The alignment is set to left for one frame, then right on the next, before the first
        // transition runs.
        yield return null;

        bodyPartText.alignment = TextAnchor.MiddleLeft;

        yield return null;

        bodyPartText.alignment = TextAnchor.MiddleRight;

        TransisionTo(WhalePlayer.PlayerInstance.Body.PositionFor(part));
    }

    [ContextMenu("Refresh Option Texts")]
    private void RefreshOptions()
    {
        if (optionTextScenePrefab == null)
        {
            Debug.Log("Option Scene prefab is null!");
            return;
        }

        bodyPartText.text = part.ToNiceString().ToUpper();

        // Destroy cannot be used outside play mode, so there the old options are only deactivated.
        foreach (var canvas in optionTextsHolder.GetComponentsInChildren<CanvasGroup>())
        {
            if (Application.isPlaying)
            {
                Destroy(canvas.gameObject);
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
        }

        // The template is deactivated first so each copy starts inactive and is switched on only
        // after its text and name are set.
        optionTextScenePrefab.gameObject.SetActive(false);

        foreach (var position in positions)
        {
            var scene = Instantiate(optionTextScenePrefab.gameObject);
            scene.transform.SetParent(optionTextsHolder);
            scene.transform.localScale = Vector3.one;

            positionCanvases[position] = scene.GetComponent<CanvasGroup>();
            positionTexts[position] = scene.GetComponentInChildren<Text>(true);

            string positionName = position.ToString().ToUpper();
            scene.name = positionTexts[position].text = positionName;

            scene.SetActive(true);
        }

        SetColourForPosition(Position.Straight);
    }

    private void Update()
    {
        var p = WhalePlayer.PlayerInstance.Body.PositionFor(part);
        SetColourForPosition(p);

        if (p != oldPosition)
        {
            TransisionTo(p);
        }

        oldPosition = p;
    }

    public void TransisionTo(Position pos)
    {
        // The total of 1.72 s is split into thirds: fade in, hold, then fade out or stay.
        float time = 0.5f * 3.44f;

        foreach (var positionChoicePair in positionTexts)
        {
            var canvas = positionCanvases[positionChoicePair.Key];

            var sequence = DOTween.Sequence();
            sequence.Append(canvas.DOFade(1, time / 3));
            sequence.AppendInterval(time / 3);
            // Every option fades fully in first, and afterwards only the chosen one stays visible.
            sequence.Append(canvas.DOFade(positionChoicePair.Key == pos ? 1 : 0, time / 3));

            if (positionChoicePair.Key == pos)
            {
                var scale = DOTween.Sequence();
                scale.Append(positionChoicePair.Value.transform.DOScale(1.5f, time / 3));
                scale.AppendInterval(time / 3);
                scale.Append(positionChoicePair.Value.transform.DOScale(1f, time / 3));

                Vector3 p = optionTextsHolder.localPosition;
                // Moves the holder up by the option's local y, plus half the body-text holder's
                // height.
                p.y = -(bodyPosTextHolder.sizeDelta.y / 2 + canvas.transform.localPosition.y);
                
                // Stops any earlier move of the holder so quick changes do not stack tweens.
                DOTween.Kill(optionTextsHolder);
                optionTextsHolder.DOLocalMove(p, time / 2);
            }
        }
    }

    public void SetPointerLineTarget(Vector3 canvasPosition)
    {
        RectTransform r = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

        // The line's position in canvas space is shifted by half the canvas width and height
        // before measuring.
        Vector3 from = r.InverseTransformPoint(pointerLine.position) + new Vector3(r.rect.width / 2, r.rect.height / 2);

        float angle = Vector3.Angle(Vector3.right, canvasPosition - from);
        // Vector3.Angle is unsigned, so it is negated when the target lies below the start; a
        // target straight down gives 90, flipped to -90.
        angle *= Vector3.Angle(Vector3.up, canvasPosition - from) > 90 ? -1 : 1;

        pointerLine.localEulerAngles = new Vector3(0f, 0f, angle);

        // The length equals the distance to the target, at a fixed thickness of 2.
        pointerLine.sizeDelta = new Vector2(Vector2.Distance(from, canvasPosition), 2f);
    }

    private void SetColourForPosition(Position p)
    {
        foreach (var textPair in positionTexts)
        {
            var color = textPair.Key == p ? selectedColor : fadedColor;

            if (Application.isPlaying)
            {
                // Eases toward the target colour; at 60 fps each frame closes about 2.5% of the
                // remaining gap.
                textPair.Value.color = Color.Lerp(textPair.Value.color, color, 1.5f * Time.deltaTime);
            }
            else
            {
                textPair.Value.color = color;
            }
        }
    }
}
