// Stand-in for UnityEngine.PlayerPrefs: int/string values kept in persistentDataPath/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Engine.persistentDataPath == "" ? null : Path.Combine(Engine.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>The values, read from the file when first asked for (or when the data path changed).</summary>
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				values = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (loadedFrom == null || !File.Exists(loadedFrom)) return values;
				using var doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
				foreach (var section in doc.RootElement.EnumerateObject())
					foreach (var p in section.Value.EnumerateObject())
						values[p.Name] = section.Name == "int" ? p.Value.GetInt32() : (object)p.Value.GetString();
				return values;
			}
		}

		/// <summary>
		/// Unlike Unity, which writes changes to disk only on Save or at quit, each set here
		/// rewrites the whole file at once.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out var v) && v is int i ? i : 0; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save()
		{
			if (FilePath == null) return;
			var sections = new Dictionary<string, Dictionary<string, object>> { ["int"] = new(), ["string"] = new() };
			foreach (var kv in Values) sections[kv.Value is int ? "int" : "string"][kv.Key] = kv.Value;
			Directory.CreateDirectory(Engine.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(sections));
		}

		internal static void Forget() { values = null; }
	}
}
