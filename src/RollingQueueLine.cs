/*
 * Displays one row of the rolling queue: its code text, colours set by its place in the rotation,
 * and one bracket image per block level. Each LateUpdate rewrites the text with current variable
 * values and rebuilds the brackets. It also reads the row's position from its transform's angle to
 * world forward, at 30 degrees per slot, and blends the colours between neighbouring palette
 * entries.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System.Collections.Generic;

public class RollingQueueLine : MonoBehaviour {
    [HeaderAttribute("Queue Position Colors")]
    public Color[] panelColors;

    public Color[] textColors;

    [HeaderAttribute("References")]
    public Text text;

    public Image panel;
    public RollingQueueHighlight highlight;
    public Transform bracketParent;

    [Header("Assets")]
    public RollingQueueBracket bracketPrefab;
    public RollingQueueLineData lineData { get; private set; }
    public bool isEmpty { get { return lineData == null; } }

    float queuePosition;
    float queuePositionClamped;
    List<RollingQueueBracket> brackets;

    void Awake () {
		brackets = new List<RollingQueueBracket>();
	}

    public void Initialize (RollingQueueLineData lineData, int queuePosition) {
        SetData(lineData);
        SetQueuePosition(queuePosition);
    }

    public void SetData(RollingQueueLineData lineData)
    {
        this.lineData = lineData;
        if (lineData != null)
        {
            // Shows the raw tokens first; LateUpdate then swaps in the evaluated text.
            text.text = lineData.GetUnevaluatedCode();
            SetBrackets(lineData.blockDepth);
        }
        else
        {
            text.text = string.Empty;
            // A count of 0 means SetBrackets never reads the null lineData.
            SetBrackets(0);
        }
    }

    void RefreshText()
    {
        if(lineData != null)
        {
            text.text = lineData.GetEvaluatedCode();
            SetBrackets(lineData.blockDepth);
        }
    }

    void LateUpdate()
    {
        RefreshText();
        // Vector3.Angle lies between 0 and 180, so the position here is never negative and is
        // clamped to at most 3.
        SetQueuePosition(UnityEngine.Vector3.Angle(UnityEngine.Vector3.forward, transform.forward)/30f);
    }

    void SetQueuePosition(float newPosition)
    {
        queuePosition = newPosition;
        queuePositionClamped = Mathf.Clamp(queuePosition, -3f, 3f);
        UpdateColors();
    }

    void UpdateColors()
    {
        // i is the palette's centre index. With 7 colours, i is 3, and position 1.5 gives floor 4,
        // ceil 5 and lerp 0.5. Position 3 reads index i+3, so both arrays need at least 7 entries.
        int i = textColors.Length/2;
        int floor = Mathf.FloorToInt(queuePositionClamped + i);
        int ceil = Mathf.CeilToInt(queuePositionClamped + i);
        float lerp = queuePositionClamped + i - floor;
        text.color = Color.Lerp(textColors[floor], textColors[ceil], lerp);
        panel.color = Color.Lerp(panelColors[floor], panelColors[ceil], lerp);
    }

    public void DoHighlight()
    {
        highlight.DoHightlight();
    }

    /// <summary>
    /// Destroys the old brackets and creates one per level from 1 to count, skipping level 0. Each
    /// new bracket is moved to first sibling while i counts down, so level 1 ends up first and the
    /// deepest level last.
    /// </summary>
    void SetBrackets(int count)
    {
        for (int i = 0; i < brackets.Count; i++)
        {
            Destroy(brackets[i].gameObject);
        }
        brackets.Clear();
        for (int i = count - 1; i >= 0; i--)
        {

            var bracketObject = Instantiate(bracketPrefab, bracketParent).GetComponent<RollingQueueBracket>();
            bracketObject.transform.SetAsFirstSibling();
            bracketObject.Initialize(lineData.positionInBlock[i + 1]);
            brackets.Add(bracketObject);
        }
    }

    
}
