using UnityEngine;

/// <summary>
/// Camera image effect that blends the picture towards a colour by fadeAmount (0 none, 1 full).
/// </summary>
public class FadeToColor : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] Color color = Color.black;
	public float fadeAmount;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetColor("_Color", color);
		material.SetFloat("_FadeAmount", fadeAmount);
		Graphics.Blit(source, destination, material);
	}
}
