/*
 * Shows renderTexture in place of the camera's image when one is assigned, and otherwise passes
 * the image through unchanged, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisplayRenderTextureOnly : MonoBehaviour
{

    public RenderTexture renderTexture;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {


        if(renderTexture != null)
        {
            Graphics.Blit(renderTexture, destination);
        }
        else
        {
            Graphics.Blit(source, destination);
        }

       }
}
