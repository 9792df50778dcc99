// Stand-in for UnityStandardAssets.ImageEffects.PostEffectsBase (Unity standard assets, not available here): no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		public virtual bool CheckResources()
		{
			return isSupported;
		}

		protected bool CheckSupport(bool needDepth)
		{
			isSupported = true;
			return isSupported;
		}

		/// <summary>Keeps m2Create when it already uses shader, else makes a new material for it (null without a shader).</summary>
		protected Material CheckShaderAndCreateMaterial(Shader shader, Material m2Create)
		{
			if (shader == null)
				return null;
			if (m2Create != null && m2Create.shader == shader)
				return m2Create;
			return new Material(shader);
		}

		protected void ReportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
