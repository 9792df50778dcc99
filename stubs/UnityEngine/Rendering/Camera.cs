// Stand-in for UnityEngine.Camera (Unity engine, not available here): holds camera settings and works out frustum corners; draws nothing.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine {
	public class Camera : Behaviour {
		static Camera mainOverride;

		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public RenderTexture targetTexture;
		public DepthTextureMode depthTextureMode = DepthTextureMode.None;
		public MonoOrStereoscopicEye stereoActiveEye = MonoOrStereoscopicEye.Mono;
		/// <summary>Command buffers added per event, kept in order.</summary>
		public readonly List<KeyValuePair<CameraEvent, CommandBuffer>> commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		/// <summary>The camera set here, else the first enabled camera of an active object.</summary>
		public static Camera main {
			get {
				if (mainOverride != null) return mainOverride;
				foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled) return c;
				return null;
			}
			set { mainOverride = value; }
		}

		public float aspect {
			get {
				if (targetTexture != null && targetTexture.height > 0) return targetTexture.width / (float)targetTexture.height;
				return Screen.height > 0 ? Screen.width / (float)Screen.height : 16f / 9f;
			}
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) {
			commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
		}

		/// <summary>Camera-space corners of the viewport rect at distance z: bottom-left, top-left, top-right, bottom-right.</summary>
		public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners) {
			float h = Mathf.Tan(fieldOfView * Mathf.PI / 360f) * z;
			float w = h * aspect;
			float x0 = (viewport.x * 2 - 1) * w, x1 = ((viewport.x + viewport.width) * 2 - 1) * w;
			float y0 = (viewport.y * 2 - 1) * h, y1 = ((viewport.y + viewport.height) * 2 - 1) * h;
			outCorners[0] = new Vector3(x0, y0, z);
			outCorners[1] = new Vector3(x0, y1, z);
			outCorners[2] = new Vector3(x1, y1, z);
			outCorners[3] = new Vector3(x1, y0, z);
		}
	}
}
