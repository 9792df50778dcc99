// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (Unity engine, not available here): text files from a Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class ScriptableObject : Object { }

	public static class Resources {
		/// <summary>Every file under &lt;program folder&gt;/Resources/&lt;path&gt; (recursive, sorted) as TextAssets named without extension.</summary>
		public static T[] LoadAll<T>(string path) where T : Object {
			var result = new List<T>();
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir)) {
				var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (var f in files) {
					if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
					result.Add((T)(Object)new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) });
				}
			}
			return result.ToArray();
		}
	}
}
