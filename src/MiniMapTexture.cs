/*
 * Rasterizes a MiniMapData into a pixel buffer for a Texture2D: one horizontal bar per visible
 * code line, plus vertical guides for each indentation level. The constructor sizes the texture
 * from the visible line count and starts a worker thread that clears the buffer and draws every
 * line. SetCurrentLine waits for that thread, redraws the old and new current lines so only the
 * new one is fully opaque, and copies the buffer into the texture. The texture receives pixels
 * only through SetCurrentLine.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class MiniMapTexture
{
    public Texture2D texture2D;
    public readonly MiniMapTextureOptions options;

    readonly MiniMapData miniMapData;
    int currentLine;

    Color32[] allPixels;
    Thread thread;

    public MiniMapTexture(MiniMapData miniMapData, MiniMapTextureOptions options, int currentLine)
    {
        this.miniMapData = miniMapData;
        this.options = options;
        this.currentLine = currentLine;

        // With lineHeight 2, lineThickness 2, 10 visible lines and margins of 4 and 4, the height
        // is 2×10 + 2×10 + 8 = 48 rows.
        texture2D = new Texture2D(options.width, Height, TextureFormat.ARGB32, false);

        allPixels = texture2D.GetPixels32();

        // The worker touches only allPixels and the line data; every Texture2D call stays on the
        // constructing thread.
        thread = new Thread(DrawTexture);
        thread.Start();
    }

    public int Height => options.lineHeight * miniMapData.nonHiddenCount + options.lineThickness * miniMapData.nonHiddenCount + options.topMargin + options.bottomMargin;

    public void SetCurrentLine(int newCurrentLine)
    {
        // Waits for the first drawing, so the two never write the pixels at once.
        thread.Join();
        SetCurrentLineInternal(newCurrentLine);
        ApplyPixels();
    }

    private void SetCurrentLineInternal(int newCurrentLine)
    {
        // Out-of-range lines are clamped, so 50 with 20 lines becomes 19.
        newCurrentLine = Mathf.Clamp(newCurrentLine, 0, miniMapData.lineDatas.Count - 1);

        int oldLine = currentLine;
        currentLine = newCurrentLine;

        // -1 marks that there is no previous current line, as when the texture was built with
        // currentLine -1.
        if(oldLine != -1)
        {
            DrawCodeLine(oldLine, ref allPixels);
        }

        DrawCodeLine(currentLine, ref allPixels);
    }

    void DrawTexture()
    {
        Clear(ref allPixels);

        for (int i = 0; i < miniMapData.lineDatas.Count; i++)
        {
            DrawCodeLine(i, ref allPixels);
        }
    }

    void ApplyPixels()
    {
        texture2D.SetPixels32(allPixels);
        texture2D.Apply();
    }

    void Clear(ref Color32[] pixels)
    {
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = options.backgroundColor;
        }
    }

    void DrawCodeLine(int index, ref Color32[] pixels)
    {
        if (index >= miniMapData.lineDatas.Count || index < 0)
            Debug.LogError("out of range error");

        var line = miniMapData.lineDatas[index];

        if (line.isHidden) return;

        // Pixel rows count up from the bottom, so the row is flipped: with 10 visible lines,
        // nonHiddenIndex 0 gives lineY 9, the top row.
        int lineY = miniMapData.nonHiddenCount - 1 - line.nonHiddenIndex;
        // Lead 1, thickness 1 and trail 2 at depth 2 give 8 pixels of indentation.
        int lineX = (options.indentationLead + options.indentationThickness + options.indentationTrail) * line.blockDepth;
        int yPos = options.bottomMargin + lineY * (options.lineThickness + options.lineHeight);

        // One guide per depth level, spaced like lineX. Each starts half a line height below the
        // bar and is a full row tall, so guides on neighbouring rows join.
        for(int i = 0; i < line.blockDepth; i++)
        {
            DrawLine(
                options.leftMargin + (i + 1) * options.indentationLead + i * (options.indentationThickness + options.indentationTrail),
                yPos - options.lineHeight / 2,
                options.indentationThickness,
                options.lineHeight + options.lineThickness,
                options.lineColor,
                ref pixels);
        }

        // Only the current line is drawn at full alpha; all other lines use options.alpha.
        byte alpha = index == currentLine ? (byte)255 : (byte)options.alpha;
        DrawLine(lineX + options.leftMargin, yPos, options.lineThickness, line.colors, alpha, ref pixels);
    }

    void DrawLine(int x, int y, int height, List<LineColor> lineColors, byte alpha, ref Color32[] pixels)
    {
        int xOffset = 0;
        // This is the usable width from x to the right margin. Runs that would pass it are clipped.
        int maxX = options.width - x - options.rightMargin;

        for (int i = 0; i < lineColors.Count; i++)
        {
            // Each run is its character count times characterWidth. With maxX 50 and width 2, runs
            // of 10 and 20 characters give 20 pixels and then 30, clipped from 40. The run that
            // reaches maxX is drawn, and the loop stops on the next run.
            int length = lineColors[i].length * options.characterWidth;

            if (xOffset + length > maxX)
            {
                length = maxX - xOffset;
            }

            Color32 color = lineColors[i].overwriteDefault ? lineColors[i].color : options.lineColor;
            color.a = alpha;

            DrawLine(x + xOffset, y, length, height, color, ref pixels);

            if (xOffset >= maxX)
                break;

            xOffset += length;
        }
    }

    void DrawLine(int x, int y, int length, int height, Color32 lineColor, ref Color32[] pixels)
    {
        for (int xOffset = 0; xOffset < length; xOffset++)
        {
            for(int yOffset = 0; yOffset < height; yOffset++)
            {
                ColorPixel(x + xOffset, y + yOffset, lineColor, ref pixels);
            }
        }
    }

    void ColorPixel(int x, int y, Color32 color, ref Color32[] pixels)
    {
        // The buffer is laid out row by row from the bottom-left, with width pixels per row.
        pixels[x + y * options.width] = color;
    }
}
