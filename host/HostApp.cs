// The host's settings and commands: starts the app on the engine stand-in, feeds in the user's input and tells what is shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;

public class HostSettings
{
	public string backend = "http://127.0.0.1:5080/", data = "./run/data", photo;
	public int width = 1136, height = 640;
	public float dpi;
	public SystemLanguage language = SystemLanguage.German;
	public RuntimePlatform platform = RuntimePlatform.Android;
	public bool camera, fresh, verbose;
}

public static class HostApp
{
	public static HostSettings settings;
	static int logMark, urlMark;

	public static void Start(HostSettings s)
	{
		Engine.Reset();
		EtceteraAndroid.Engine_Reset();
		logMark = urlMark = 0;
		settings = s;
		string data = Path.GetFullPath(s.data);
		if (s.fresh && Directory.Exists(data)) Directory.Delete(data, true);
		Directory.CreateDirectory(data);
		Engine.screenWidth = s.width;
		Engine.screenHeight = s.height;
		Engine.dpi = s.dpi;
		Engine.persistentDataPath = data;
		Engine.dataPath = AppContext.BaseDirectory;
		Engine.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		Engine.resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Engine.platform = s.platform;
		Engine.systemLanguage = s.language;
		Engine.onLog = s.verbose ? (Action<string>)Console.Error.WriteLine : null;
		CameraPlugin.Engine_hasCamera = s.camera;
		CameraPlugin.Engine_photoFile = s.photo == null ? null : Path.GetFullPath(s.photo);
		ResetApp();

		WebUpdateManager.updateAdress = s.backend + "apibackend.php";
		WebUpdateManager.webImageAddress = s.backend + "images/";
		WebUpdateManager.webAssetAddress = s.backend + "AssetBundles/";
		WebUpdateManager.webSceneSaveAddress = s.backend;
		NewsLoader.newsServerAdress = s.backend + "news";
		CloudManager.downloadAdress = s.backend + "scenes/";
		CloudManager.uploadAdress = s.backend + "upload";

		Engine.RegisterScene("Boot", Scenes.Boot);
		Engine.RegisterScene("MainMenu_Phone", Scenes.MainMenu);
		Engine.RegisterScene("CameraScene", Scenes.CameraScene);
		Engine.RegisterScene("VisualizeSzene", Scenes.Visualize);
		Engine.LoadScene("Boot");
		Engine.RunUntil(() =>
		{
			GUI_Handler h = UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;
			return Application.loadedLevelName == "MainMenu_Phone" && h != null && h.openPages != null && h.openPages.Count > 0;
		}, 20f);
		Engine.RunSeconds(1.5f);
	}

	/// <summary>A start is a new process for the app: the static fields of its scripts (paths, database accessors, events, caches) start over.</summary>
	static void ResetApp()
	{
		foreach (Type t in typeof(GUI_Handler).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) RunTypeInitializer(t);
		}
	}

	/// <summary>Runs a type's static constructor again: ConstructorInfo.Invoke does not run it a second time, a call from IL does.</summary>
	public static void RunTypeInitializer(Type t)
	{
		DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
		ILGenerator il = init.GetILGenerator();
		il.Emit(OpCodes.Call, t.TypeInitializer);
		il.Emit(OpCodes.Ret);
		((Action)init.CreateDelegate(typeof(Action)))();
	}

	/// <summary>Runs one command line, then about 1.5 simulated seconds, and returns what is shown.</summary>
	public static string Execute(string command)
	{
		string[] a = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return "";
		float[] n = new float[a.Length];
		bool numbers = true;
		for (int i = 1; i < a.Length; i++) numbers &= float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]);
		switch (a[0])
		{
			case "tap":
				if (a.Length == 3 && numbers) Engine.Tap(n[1], n[2]);
				else
				{
					string text = command.Trim().Substring(3).Trim();
					if (!EtceteraAndroid.Engine_ClickAlertButton(text))
					{
						// a Button or Toggle with that text; else a caption (Box/Label) with it, as the user taps a thumbnail by its caption
						GUIRecord hit = Find(text, true) ?? Find(text, false);
						if (hit == null) return "no button '" + text + "'";
						Engine.Tap(hit.rect.x + hit.rect.width / 2, hit.rect.y + hit.rect.height / 2);
					}
				}
				break;
			case "drag":
				if (a.Length != 5 || !numbers) return "usage: drag X1 Y1 X2 Y2";
				Engine.Drag(n[1], n[2], n[3], n[4], 10);
				break;
			case "fingers":
				// the first finger rests while the second moves: round the first it turns a piece, away or nearer it pinches the scale
				if (a.Length != 7 || !numbers) return "usage: fingers X Y X1 Y1 X2 Y2";
				Engine.TwoFingers(new Vector2(n[1], n[2]), new Vector2(n[3], n[4]), new Vector2(n[5], n[6]));
				break;
			case "key":
				KeyCode key;
				if (a.Length != 2 || !Enum.TryParse(a[1], true, out key)) return "usage: key Escape|Menu";
				// the back key first closes what a plug-in shows over the app: an alert, a web view, a mail composer
				if (key != KeyCode.Escape || !EtceteraAndroid.Engine_CancelAlert() && !CloseOverlay()) Engine.Key(key);
				break;
			case "gps":
				if (a.Length == 2 && a[1] == "off") Engine.location = null;
				else if (a.Length == 3 && numbers) Engine.SetLocation(n[1], n[2]);
				else return "usage: gps LAT LON | gps off";
				break;
			case "wait":
				if (a.Length != 2 || !numbers) return "usage: wait SECONDS";
				Engine.RunSeconds(n[1]);
				break;
			case "screen":
				return Report();
			case "quit":
				Engine.quitRequested = true;
				return "";
			default:
				return "unknown command '" + a[0] + "'";
		}
		Engine.RunSeconds(1.5f);
		return Report();
	}

	static bool CloseOverlay()
	{
		if (EtceteraAndroid.webView != null) EtceteraAndroid.Engine_CloseWebView();
		else if (EtceteraAndroid.mail != null) EtceteraAndroid.mail = null;
		else return false;
		return true;
	}

	/// <summary>How a text-less record is shown and tapped: [its image's name] (the host's placeholders are named after their fields) or [its style].</summary>
	static string Blank(GUIRecord r) { return "[" + (r.image != null && r.image.name != "" ? r.image.name : r.style) + "]"; }

	/// <summary>The topmost (lowest depth, then last drawn) record of the last frame with that text.</summary>
	static GUIRecord Find(string text, bool buttons)
	{
		GUIRecord hit = null;
		foreach (GUIRecord r in Engine.drawn)
			if ((r.kind == "Button" || r.kind == "Toggle") == buttons && r.kind != "DrawTexture" && (r.text == text || r.text == "" && Blank(r) == text) && (hit == null || r.depth <= hit.depth)) hit = r;
		return hit;
	}

	static string Report()
	{
		string s = Describe();
		logMark = Engine.log.Count;
		urlMark = Engine.openedURLs.Count;
		return s;
	}

	/// <summary>What is shown now: the scene, the texts the GUI drew in the last frame, the plug-ins' dialogs, and the URLs and errors since the last command.</summary>
	public static string Describe()
	{
		StringBuilder sb = new StringBuilder("Scene " + Application.loadedLevelName + "\n");
		HashSet<string> seen = new HashSet<string>();
		int images = 0;
		foreach (GUIRecord r in Engine.drawn)
		{
			if (r.image != null) images++;
			// text-less Buttons, Toggles and Boxes (icons, thumbnails) are shown by style, so they can be tapped by position
			bool blank = string.IsNullOrEmpty(r.text);
			if (blank && (r.kind == "Label" || r.kind == "DrawTexture")) continue;
			string line = string.Format("{0} {1} ({2},{3},{4},{5})", r.kind, blank ? Blank(r) : "\"" + r.text.Replace("\n", "\\n") + "\"",
				(int)r.rect.x, (int)r.rect.y, (int)r.rect.width, (int)r.rect.height);
			if (seen.Add(line)) sb.Append(line).Append('\n');
		}
		if (images > 0) sb.Append(images).Append(" images\n");
		// the placed pieces, at their screen position (GUI coordinates), so they can be dragged
		if (Application.loadedLevelName == "VisualizeSzene" && InstantiateManager.objectList != null && Camera.main != null)
			foreach (GameObject g in InstantiateManager.objectList)
				if (g)
				{
					Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
					sb.AppendFormat("Object \"{0}\" at ({1},{2}) turned {3:0} scale {4:0.##}\n", g.name, (int)p.x, (int)(Engine.screenHeight - p.y), g.transform.eulerAngles.y, g.transform.lossyScale.x);
				}
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			sb.Append("TextMesh \"").Append(t.text).Append("\"\n");
		sb.Append(EtceteraAndroid.Engine_Describe());
		for (int i = urlMark; i < Engine.openedURLs.Count; i++) sb.Append("Opened ").Append(Engine.openedURLs[i]).Append('\n');
		// each error (and with --verbose each warning) once, with how often it came
		Dictionary<string, int> count = new Dictionary<string, int>();
		List<string> order = new List<string>();
		for (int i = logMark; i < Engine.log.Count; i++)
			if (Engine.log[i].StartsWith("Error") || settings != null && settings.verbose && Engine.log[i].StartsWith("Warning"))
			{
				if (!count.ContainsKey(Engine.log[i])) { count[Engine.log[i]] = 0; order.Add(Engine.log[i]); }
				count[Engine.log[i]]++;
			}
		foreach (string e in order) sb.Append(e).Append(count[e] > 1 ? " (" + count[e] + " times)" : "").Append('\n');
		return sb.ToString().TrimEnd('\n');
	}
}
