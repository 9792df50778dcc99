/*
 * Holds one code line for the minimap: its trimmed text with highlighting tags stripped, its block
 * depth, its visible-row index, and a list of color runs laid end to end along that text.
 * ExtractColor runs once, from the constructor, and replaces code with the tag-free text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using DG.Tweening;
using System;

[Serializable]
public class MiniMapLineData
{
    public string code;
    public List<LineColor> colors;
    public int blockDepth;
    public int nonHiddenIndex;
    public bool isHidden;
    public bool overwriteColor;

    public MiniMapLineData(string code, int blockDepth, int nonHiddenIndex, bool isHidden)
    {
        this.code = code.Trim();
        this.blockDepth = blockDepth;
        this.nonHiddenIndex = nonHiddenIndex;
        this.isHidden = isHidden;

        colors = new List<LineColor>();

        ExtractColor();
    }

    void ExtractColor()
    {
        var input = SyntaxHighlighting.GetHighlitText(code);
        var regex = new Regex(@"(<color=(#[0-9a-fA-F]{6})>)(.*?)(</color>)", RegexOptions.IgnoreCase);
        Match m = regex.Match(input);

        int last = 0;
        var sb = new StringBuilder();

        int count = 0;

        // For each match...
        if (m.Success)
        {
            while (m.Success)
            {
                // Exit loop if this ever runs away.
                count++;
                // After 100 matches, the rest of the highlighted text, tags included, goes into
                // the final default run.
                if (count > 100) break;

                // Up to color tag.
                colors.Add(new LineColor() { length = m.Index - last });
                sb.Append(input.Substring(last, m.Index - last));

                // Color details
                ColorUtility.TryParseHtmlString(m.Groups[2].Value, out Color parsedColor);
                colors.Add(new LineColor() { color = parsedColor, length = m.Groups[3].Length, overwriteDefault = true });
                sb.Append(m.Groups[3].Value);

                last = m.Index + m.Length;

                m = m.NextMatch();
            }

            colors.Add(new LineColor() { length = input.Length - last });
            sb.Append(input.Substring(last, input.Length - last));
        }
        else
        {
            // With no tags, one default run covers the whole trimmed code.
            colors.Add(new LineColor() { length = code.Length });
            sb.Append(code);
        }

        code = sb.ToString();
    }
}
