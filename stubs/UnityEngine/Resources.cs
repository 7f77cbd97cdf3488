// Stand-in for UnityEngine.Resources and TextAsset: assets read from the folder Engine.resourcesPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string _text;
		internal TextAsset(string text) { _text = text; }
		public string text { get { return _text; } }
		public override string ToString() { return _text; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>path + ".json"/".txt" gives a TextAsset, path + ".png"/".jpg" a Texture2D; null when there is none.</summary>
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out var o) && o) return o;
			o = null;
			var file = Path.Combine(Engine.resourcesPath, path);
			foreach (var ext in new[] { ".json", ".txt", ".png", ".jpg" })
			{
				if (Engine.resourcesPath == "" || !File.Exists(file + ext)) continue;
				if (ext == ".json" || ext == ".txt") o = new TextAsset(File.ReadAllText(file + ext));
				else
				{
					var tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file + ext));
					o = tex;
				}
				o.name = Path.GetFileName(path);
				break;
			}
			return loaded[path] = o;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
