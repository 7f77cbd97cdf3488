// Stand-in for the Unity player loop (not a Unity API): the host and the tests drive the
// engine stand-in through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What one GUI call drew in the last frame (rect in screen GUI space, group offsets applied).</summary>
	public class GUIRecord
	{
		public string kind;        // "Label", "Box", "Button", "Toggle", "DrawTexture"
		public Rect rect;          // top-left origin, group offset applied
		public string text;        // content text ("" when none)
		public Texture image;      // content image or drawn texture, may be null
		public string style;       // style name, may be null
		public int depth;          // GUI.depth at the call
		public object owner;       // the MonoBehaviour whose OnGUI drew it
	}

	public static partial class Engine
	{
		// ---- settings, set by the host before the first scene is built ----
		public static int screenWidth = 1136, screenHeight = 640;
		public static float dpi = 0;
		public static string persistentDataPath = "", streamingAssetsPath = "", dataPath = "", resourcesPath = "";
		public static SystemLanguage systemLanguage = SystemLanguage.German;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		/// <summary>Simulated seconds a frame advances Time.time.</summary>
		public static float frameStep = 1f / 30f;

		// ---- scenes ----
		/// <summary>Registers the builder of a scene; the first registered scene has build index 0.</summary>
		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(x => x.name == name);
			if (i < 0) scenes.Add((name, build)); else scenes[i] = (name, build);
		}
		/// <summary>Destroys every object that is not kept and builds the named scene (as Application.LoadLevel, but at once).</summary>
		public static void LoadScene(string name)
		{
			int i = scenes.FindIndex(x => x.name == name);
			if (i < 0) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (var g in SceneObjects()) if (g.transform.parent == null && !g.keep) DestroyNow(g);
			loadedLevelName = name;
			scenes[i].build();
		}
		/// <summary>A GameObject outside the scene, like a prefab asset: it gets no messages and no Find sees it; Instantiate clones it into the scene.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }
		/// <summary>Forgets every object, scene, pending input and static engine state (between tests); settings go back to their defaults.</summary>
		public static void Reset()
		{
			// the last run's objects get OnDestroy, as when the player quits, so they leave the app's static events
			foreach (var g in SceneObjects()) if (g.transform.parent == null) DestroyNow(g);
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			objects.Clear(); scenes.Clear(); coroutines.Clear(); pendingDestroy.Clear();
			pendingLevel = null; pendingOp = null;
			loadedLevelName = ""; time = 0; frameCount = 0;
			screenWidth = 1136; screenHeight = 640; dpi = 0;
			persistentDataPath = streamingAssetsPath = dataPath = resourcesPath = "";
			systemLanguage = SystemLanguage.German; platform = RuntimePlatform.Android; frameStep = 1f / 30f;
			drawn = new List<GUIRecord>(); log.Clear(); onLog = null; openedURLs.Clear(); quitRequested = false;
			PlayerPrefs.Forget(); Resources.loaded.Clear();
			Screen.orientationField = null; QualitySettings.antiAliasing = 0;
			Input.Engine_Reset(); GUI.Engine_Reset();
		}

		// ---- running ----
		/// <summary>One frame: time, input, Start, Update, physics, coroutines, OnGUI passes, end-of-frame coroutines, destroys, level load.</summary>
		public static void Frame()
		{
			frameCount++;
			time += frameStep;
			Input.Engine_BeginFrame();
			foreach (var b in LiveBehaviours())
				if (!b.started && Live(b))
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator r) StartCoroutine(b, r, null);
				}
			foreach (var b in LiveBehaviours()) if (b.started && Live(b)) Call(b, "Update");
			Physics.Engine_Step(frameStep);
			RunCoroutines(false);
			Vector2? click = Input.Engine_GUIClick;
			drawn = GUIPass(click, false);
			if (click != null && GUI.Engine_ResolveClick()) drawn = GUIPass(click, true);
			RunCoroutines(true);
			for (int i; (i = pendingDestroy.FindIndex(p => p.at <= time + 1e-9)) >= 0;)
			{
				var o = pendingDestroy[i].obj;
				pendingDestroy.RemoveAt(i);
				DestroyNow(o);
			}
			if (pendingLevel != null)
			{
				var op = pendingOp;
				var name = pendingLevel;
				pendingLevel = null;
				LoadScene(name);
				op.isDone = true;
			}
		}
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / frameStep - 1e-4)); }
		/// <summary>Runs frames until the condition holds or maxSeconds of simulated time pass; says whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			double end = time + maxSeconds - 1e-6;
			while (!condition())
			{
				if (time >= end) return false;
				Frame();
			}
			return true;
		}

		// ---- input from the host: EngineInput.cs (Tap, Drag, QueueTouches, Key, acceleration, SetLocation) ----

		// ---- what the program showed ----
		/// <summary>The GUI calls of the last frame's final OnGUI pass.</summary>
		public static List<GUIRecord> drawn = new List<GUIRecord>();
		public static List<string> log = new List<string>();
		public static Action<string> onLog;
		public static List<string> openedURLs = new List<string>();
		public static bool quitRequested;

		// ---- engine state ----
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static string loadedLevelName = "", pendingLevel;
		internal static int frameCount;
		internal static double time;
		internal static AsyncOperation pendingOp;
		internal static List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void AddLog(string text) { log.Add(text); onLog?.Invoke(text); }
		internal static void LogException(Exception e) { Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace); }

		/// <summary>Live, in-scene GameObjects, active or not (no prefabs).</summary>
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.InScene).ToList(); }
		/// <summary>Enabled MonoBehaviours of active scene objects, in creation order.</summary>
		internal static List<MonoBehaviour> LiveBehaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (var g in SceneObjects())
				if (g.activeInHierarchy) foreach (var c in g.components) if (c is MonoBehaviour m && m.enabledSelf) l.Add(m);
			return l;
		}
		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabledSelf && b.gameObject.InScene && b.gameObject.activeInHierarchy; }

		static List<GUIRecord> GUIPass(Vector2? click, bool resolved)
		{
			GUI.Engine_BeginPass(click, resolved);
			foreach (var b in LiveBehaviours())
				if (b.started && Live(b) && Methods(b.GetType(), "OnGUI").Length > 0)
				{
					GUI.Engine_BeginScript(b);
					Call(b, "OnGUI");
				}
			return GUI.Engine_EndPass();
		}

		// ---- messages ----
		/// <summary>The methods of that name on the most-derived type that declares any (private ones included).</summary>
		internal static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			found = new MethodInfo[0];
			for (var t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			return methods[(type, name)] = found;
		}
		static object Invoke(object target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			try
			{
				return m.Invoke(target, ps.Length == 0 ? null : new[] { arg == null || ps[0].ParameterType.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) });
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (Exception e) { LogException(e); }
			return null;
		}
		/// <summary>Sends a message without argument to one behaviour; returns what the method returned.</summary>
		internal static object Call(Behaviour b, string name)
		{
			if (!(b is MonoBehaviour)) return null;
			foreach (var m in Methods(b.GetType(), name)) if (m.GetParameters().Length == 0) return Invoke(b, m, null);
			return null;
		}
		/// <summary>GameObject.SendMessage: every MonoBehaviour of an active object that has the method.</summary>
		internal static void Send(GameObject g, string name, bool hasArg, object value, SendMessageOptions options)
		{
			bool received = false;
			if (g && g.activeInHierarchy)
				foreach (var c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.destroyed) continue;
					var ms = Methods(c.GetType(), name);
					if (ms.Length == 0) continue;
					received = true;
					var m = hasArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Fits(x.GetParameters()[0].ParameterType, value)) : null;
					m = m ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
					if (m == null) Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires " + ms[0].GetParameters().Length + ".");
					else Invoke(c, m, value);
				}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
		static bool Fits(Type t, object v)
		{
			return v == null ? !t.IsValueType : t.IsInstanceOfType(v) || (t.IsPrimitive && v is IConvertible);
		}

		// ---- activation and destruction ----
		internal static void Wake(MonoBehaviour b)
		{
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabledSelf && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}
		/// <summary>One object's activeInHierarchy flipped: Awake/OnEnable, or OnDisable and its coroutines stop.</summary>
		internal static void ActiveChanged(GameObject g, bool now)
		{
			if (!g.InScene) return;
			foreach (var c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				if (now && !b.awoken) Wake(b);
				else if (now && b.enabledSelf) Call(b, "OnEnable");
				else if (!now)
				{
					if (b.awoken && b.enabledSelf) Call(b, "OnDisable");
					StopCoroutines(b);
				}
			}
		}
		internal static void DestroyNow(Object o)
		{
			if (!o || o.dying) return;
			o.dying = true;
			if (o is GameObject g)
			{
				var all = g.transform.Self();
				var bs = all.SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().Where(b => b.awoken && g.InScene).ToList();
				foreach (var b in bs) if (b.enabledSelf && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
				foreach (var b in bs) Call(b, "OnDestroy");
				g.transform.parentT?.children.Remove(g.transform);
				foreach (var t in all)
				{
					foreach (var c in t.gameObject.components) Gone(c);
					Gone(t.gameObject);
					objects.Remove(t.gameObject);
				}
			}
			else if (o is Transform)
			{
				o.dying = false;
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b && b.awoken && c.gameObject.InScene)
				{
					if (b.enabledSelf && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
					Call(b, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				Gone(c);
			}
			else Gone(o);
		}
		static void Gone(Object o)
		{
			o.destroyed = true;
			if (o is MonoBehaviour b) StopCoroutines(b);
			o.OnEngineDestroy();
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			if (!b || !b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b?.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static Coroutine StartCoroutine(MonoBehaviour b, string name, object value)
		{
			foreach (var m in Methods(b.GetType(), name))
				if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length <= 1)
					return Invoke(b, m, value) is IEnumerator r ? StartCoroutine(b, r, name) : null;
			Debug.LogError("Coroutine '" + name + "' couldn't be started!");
			return null;
		}
		internal static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (c.owner == (object)b) c.done = true; }
		static void Step(Coroutine c)
		{
			bool more = false;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { LogException(e); }
			if (!more) c.done = true;
			if (c.done) return;
			c.wait = c.routine.Current;
			c.frame = frameCount;
			c.since = time;
			if (c.wait is IEnumerator nested) c.wait = StartCoroutine(c.owner, nested, null);
		}
		static bool Ready(Coroutine c)
		{
			if (frameCount <= c.frame) return false;
			switch (c.wait)
			{
				case WaitForSeconds w: return time >= c.since + w.seconds - 1e-6;
				case WaitForEndOfFrame _: return false;
				case WWW w: return w.isDone;
				case AsyncOperation a: return a.isDone;
				case Coroutine n: return n.done;
				default: return true;
			}
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c))) Step(c);
			coroutines.RemoveAll(c => c.done);
		}
	}
}
