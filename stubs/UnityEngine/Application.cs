// Stand-in for UnityEngine.Application (paths, platform, language, level loading, URLs, quit).
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, Unknown
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.persistentDataPath; } }
		public static string streamingAssetsPath { get { return Engine.streamingAssetsPath; } }
		public static string dataPath { get { return Engine.dataPath; } }
		public static RuntimePlatform platform { get { return Engine.platform; } }
		public static SystemLanguage systemLanguage { get { return Engine.systemLanguage; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		/// <summary>The level is loaded at the end of the frame.</summary>
		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static void LoadLevel(int index) { LoadLevelAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.pendingLevel = name;
			return Engine.pendingOp = new AsyncOperation();
		}
		public static AsyncOperation LoadLevelAsync(int index)
		{
			return LoadLevelAsync(index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].name : "#" + index);
		}

		public static void OpenURL(string url) { Engine.openedURLs.Add(url); }
		public static void Quit()
		{
			if (Engine.quitRequested) return;
			Engine.quitRequested = true;
			foreach (var b in Engine.LiveBehaviours()) Engine.Call(b, "OnApplicationQuit");
		}
	}
}
