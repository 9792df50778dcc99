// Stand-in for UnityEngine.Camera (Unity engine, not available here): holds camera settings and works out frustum corners; draws nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Rendering;

namespace UnityEngine {
	public class Camera : Behaviour {
		static Camera mainOverride;

		public float fieldOfView = 60;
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

		static readonly Dictionary<string, MethodInfo> renderMessages = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// Unity's render messages of a frame (PlayerLoop.RenderStep): for each enabled camera of an active object,
		/// OnPreRender and then OnRenderImage(source, destination) of each enabled behaviour beside it, in component
		/// order. Nothing is drawn, so both textures are null.
		/// </summary>
		internal static void SendRenderMessages() {
			foreach (Camera cam in FindObjectsOfType<Camera>()) {
				if (!cam.enabled) continue;
				foreach (string message in new[] { "OnPreRender", "OnRenderImage" })
					foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>()) {
						MethodInfo m = RenderMessage(mb.GetType(), message);
						if (m == null || !mb.enabled || !mb.started || mb.destroyed) continue;
						if (m.GetParameters().Length == 0) Lifecycle.Call((Action)m.CreateDelegate(typeof(Action), mb));
						else {
							var image = (Action<RenderTexture, RenderTexture>)m.CreateDelegate(typeof(Action<RenderTexture, RenderTexture>), mb);
							Lifecycle.Call(() => image(null, null));
						}
					}
			}
		}

		static MethodInfo RenderMessage(Type type, string message) {
			string key = type.FullName + "." + message;
			MethodInfo found;
			if (renderMessages.TryGetValue(key, out found)) return found;
			Type[] parameters = message == "OnRenderImage" ? new[] { typeof(RenderTexture), typeof(RenderTexture) } : Type.EmptyTypes;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
			return renderMessages[key] = found;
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
