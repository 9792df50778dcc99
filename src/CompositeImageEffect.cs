using UnityEngine;



/// <summary>
/// Runs in the editor as well, so the effect can be previewed without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class CompositeImageEffect : MonoBehaviour {

	public Shader shader;
	public RenderTexture inputTexture;

    public bool resizeInputRenderTextureToScreenSize = true;
	/// <summary>
	/// When true, does the input texture resize to half of the screen size when the quality of the device is at its lowest level
	/// </summary>
	public bool halfResOnLowQ = true;

	public bool refreshMaterial;

	Material mat;

	/// <summary>
	/// A size change frees the GPU memory and rebuilds it; when the size already matches, the
	/// contents are kept.
	/// </summary>
	void EnsureRenderTextureIsSize(RenderTexture rt, int width, int height)
	{
		if (rt.width != width || rt.height != height)
		{			
			rt.Release();

			rt.width = width;
			rt.height = height;

			rt.Create();
		}
	}


	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// provided inline with how the ImageEffectHelper class handles material creation

		if (refreshMaterial)
		{
			mat = null;

			refreshMaterial = false;
		}
		if (shader == null)
		{
			mat = null;
		}

		if (shader != null)
		{
			// A new material is built when the shader is swapped, not only on first use or after a
			// forced refresh.
			if (mat == null || mat.shader != shader)
			{
				// The material it replaces is freed.
				if (mat != null) DestroyImmediate(mat);
				mat = new Material(shader);
			}
		}

        if (inputTexture != null)
        {

            if (resizeInputRenderTextureToScreenSize)
            {
                // Outside play mode the screen size is not used, so a fixed 1920x1080 is assumed.
                int screenWidth = Application.isPlaying ? Screen.width : 1920;
                int screenHeight = Application.isPlaying ? Screen.height : 1080;

                // Quality level 0 is the lowest setting; integer halving rounds odd sizes down.
                if (QualitySettings.GetQualityLevel() == 0 && halfResOnLowQ)
                {
                    screenWidth /= 2;
                    screenHeight /= 2;
                }

                EnsureRenderTextureIsSize(inputTexture, screenWidth, screenHeight);
            }

            if (mat != null)
            {
                mat.SetTexture("_OperandTex", inputTexture);
            }
        }


        // With no shader, the image passes through unchanged.
        if (mat != null)
		{
			Graphics.Blit(source, destination, mat);
		}
		else
		{
			Graphics.Blit(source, destination);
		}
	}
}
