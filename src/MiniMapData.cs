/*
 * Turns code lines into per-line minimap data, tracking brace depth and which lines are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Not used by MiniMapData itself.
/// </summary>
public class LineColor
{
    public bool overwriteDefault = false;

    public int length = 0;

    public Color32 color = Color.clear;
}

[System.Serializable]
public class MiniMapData
{
    public List<MiniMapLineData> lineDatas;

    public int nonHiddenCount;

    public MiniMapData(List<string> codeLines)
    {
        lineDatas = new List<MiniMapLineData>();

        int depth = 0;
        int nonHiddenCount = 0;

        for (int i = 0; i < codeLines.Count; i++)
        {
            var trimmedLine = codeLines[i].Trim();

            bool shouldBeHidden = false;

            if (trimmedLine == string.Empty)
            {
                shouldBeHidden = true;
            }
            else if (trimmedLine == "{")
            {
                // A "{" line takes the inner depth and a "}" line the outer depth, because the
                // depth changes before the line is added.
                depth++;
                shouldBeHidden = true;
            }
            else if (trimmedLine == "}")
            {
                depth--;
                shouldBeHidden = true;
            }

            // The count passed is the number of visible lines before this one; for "a","{","b","}"
            // both a and b get 0 and 1, and the total is 2.
            lineDatas.Add(new MiniMapLineData(codeLines[i], depth, nonHiddenCount, shouldBeHidden));

            nonHiddenCount += shouldBeHidden ? 0 : 1;
        }

        this.nonHiddenCount = nonHiddenCount;
    }
}
