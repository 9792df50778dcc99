/*
 * Runs each rendered frame of this camera through the Hidden/DepthRender shader, creating the
 * material on first use.
 */
using UnityEngine;
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraDepthImageEffect : MonoBehaviour {
	private Material mat;

    void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (mat == null) {
			mat = new Material(Shader.Find("Hidden/DepthRender"));
		}
		Graphics.Blit(source, destination, mat);
    }
}
