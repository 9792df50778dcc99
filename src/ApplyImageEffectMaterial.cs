/*
 * Runs a material over the camera image every frame, also in edit mode. With no material, the
 * image passes through unchanged. With an output texture set, the material's result goes into that
 * texture and the screen gets the unmodified image. Without one, the material output goes straight
 * to the screen.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ApplyImageEffectMaterial : MonoBehaviour
{
	public Material material;
	public RenderTexture outputTexture;

	public bool resizeRenderTextureToScreenSize = true;
	public bool halfResOnLowQ = true;

	/// <summary>
	/// The texture is released before its size changes and created again afterwards, so the new
	/// size takes effect. Matching sizes cost nothing.
	/// </summary>
	private void EnsureRenderTextureIsSize(RenderTexture rt, int width, int height) {
		if (rt.width != width || rt.height != height) {
			Debug.Log("Resizing");
			rt.Release();
			rt.width = width;
			rt.height = height;
			rt.Create();
		}
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (material == null) {
			Graphics.Blit(source, destination);
			return;
		}

		if (outputTexture != null) {
			if (resizeRenderTextureToScreenSize) {
				// determine target width
				int targetWidth = !Application.isPlaying ? 1920 : Screen.width;
				// Outside play mode a fixed 1920x1080 target is used instead of the screen size.
				int targetHeight = !Application.isPlaying ? 1080 : Screen.height;

				// halve resolution on smalles graphics setting
				if (QualitySettings.GetQualityLevel() == 0 && halfResOnLowQ) {
					// Integer halving: 1920x1080 becomes 960x540, and an odd width such as 1365
					// becomes 682.
					targetWidth /= 2;
					targetHeight /= 2;
				}
				EnsureRenderTextureIsSize(outputTexture, targetWidth, targetHeight);
			}

			Graphics.Blit(source, outputTexture, material);
			Graphics.Blit(source, destination);
		} else {
			Graphics.Blit(source, destination, material);
		}
	}
}
