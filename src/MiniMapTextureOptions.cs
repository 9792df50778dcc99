/*
 * Asset holding the pixel sizes and colors MiniMapTexture draws with: line and character sizes,
 * indentation guide spacing, margins, texture width, background and line colors, and the alpha
 * used for every line except the current one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MiniMapOptions", menuName = "MiniMap/MiniMapOptions")]
[System.Serializable]
public class MiniMapTextureOptions : ScriptableObject
{
    public int lineThickness;
    public int lineHeight;
    public int characterWidth;

    public int indentationLead;
    public int indentationThickness;
    public int indentationTrail;

    public int leftMargin;
    public int rightMargin;
    public int topMargin;
    public int bottomMargin;

    public int width;

    public int alpha;

    public Color32 backgroundColor;
    public Color32 lineColor;
}
