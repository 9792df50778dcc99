using UnityEngine;

/// <summary>
/// Camera image effect that tints the background by depth: the camera's own depth in play, and
/// editorDepth (set by RenderingAndLightingController) in the editor.
/// </summary>
[ExecuteInEditMode]
public class BackgroundColorCorrection : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] Gradient tintByDepth;
	[SerializeField] float maxDepth = 500f;
	public float editorDepth;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Depth is positive going down.
		float depth = Application.isPlaying ? -transform.position.y : editorDepth;
		material.SetColor("_Tint", tintByDepth.Evaluate(Mathf.Clamp01(depth / maxDepth)));
		Graphics.Blit(source, destination, material);
	}
}
