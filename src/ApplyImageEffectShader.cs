/*
 * Builds a material from the assigned shader and blits the camera image through it, also in edit
 * mode. The material is cached and rebuilt when the shader changes or refreshMaterial is ticked.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ApplyImageEffectShader : MonoBehaviour
{
	public Shader shader;
	public RenderTexture outputTexture;
	public bool refreshMaterial;

	Material mat;

	/// <summary>
	/// Runs before every blit, so a subclass can set properties on the material or swap it out.
	/// </summary>
	public virtual void OnPreBlitWithMaterial(ref Material m) { }

	private void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (refreshMaterial) {
			mat = null;
			refreshMaterial = false;
		}

		if (shader == null) {
			Graphics.Blit(source, destination);
			return;
		}

		if (mat == null || mat.shader != shader)
			mat = new Material(shader);

		OnPreBlitWithMaterial(ref mat);

		if (outputTexture != null) {
			Graphics.Blit(source, outputTexture, mat);
			Graphics.Blit(source, destination);
		} else {
			Graphics.Blit(source, destination, mat);
		}
	}
}
