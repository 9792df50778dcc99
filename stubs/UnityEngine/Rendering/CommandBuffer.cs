// Stand-in for UnityEngine.Rendering (Unity engine, not available here): CommandBuffer records its commands as text; AmbientMode, CameraEvent, BuiltinRenderTextureType, RenderTargetIdentifier.
using System.Collections.Generic;

namespace UnityEngine.Rendering {
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

	public enum CameraEvent { BeforeDepthTexture = 0 }

	public enum BuiltinRenderTextureType { CameraTarget = 2 }

	public struct RenderTargetIdentifier {
		public int nameID;
		public BuiltinRenderTextureType type;

		public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier { nameID = nameID }; }
		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier { nameID = -1, type = type }; }

		public override string ToString() { return nameID >= 0 ? nameID.ToString() : type.ToString(); }
	}

	public class CommandBuffer {
		public string name = "";
		/// <summary>The recorded commands, one line each.</summary>
		public readonly List<string> commands = new List<string>();

		/// <summary>
		/// The depthBuffer, filter and format arguments are left out of the recorded line and no
		/// texture is allocated, unlike Unity, which uses them to create the temporary texture.
		/// </summary>
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format) {
			commands.Add("GetTemporaryRT " + nameID + " " + width + "x" + height);
		}

		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) {
			commands.Add("Blit " + source + " " + dest);
		}

		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) {
			commands.Add("Blit " + source + " " + dest + " " + (mat != null ? mat.name : "null"));
		}

		public void ReleaseTemporaryRT(int nameID) {
			commands.Add("ReleaseTemporaryRT " + nameID);
		}
	}
}
