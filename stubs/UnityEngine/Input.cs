// Stand-in for Unity's Input (touches, mouse, keys, acceleration, location) fed by Engine.Tap/Drag/Key/QueueTouches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Only three key codes exist here, with the same numeric values Unity uses for them.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27, Menu = 319 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public struct LocationInfo
	{
		public float latitude, longitude;
	}

	public class LocationService
	{
		int startFrame;
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get; private set; }
		public void Start(float desiredAccuracyInMeters)
		{
			if (status == LocationServiceStatus.Running) return;
			status = LocationServiceStatus.Initializing;
			startFrame = Time.frameCount;
		}
		public void Stop() { status = LocationServiceStatus.Stopped; }
		internal void Engine_Update()
		{
			if (status == LocationServiceStatus.Stopped || Engine.location == null) return;
			if (status == LocationServiceStatus.Initializing && Time.frameCount <= startFrame) return;
			status = LocationServiceStatus.Running;
			lastData = Engine.location.Value;
		}
	}

	public static class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
	}

	public static class Input
	{
		/// <summary>One frame of queued input (screen coordinates, bottom-left origin).</summary>
		internal class Frame
		{
			public List<Touch> touches = new List<Touch>();
			public Vector3? mouse;
			public int mouseButton;
			public bool mouseDown, mouseUp;
			public List<KeyCode> keysDown = new List<KeyCode>(), keysUp = new List<KeyCode>();
			public Vector2? guiClick;
		}
		internal static readonly Queue<Frame> queue = new Queue<Frame>();
		static Frame cur = new Frame();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static LocationService loc = new LocationService();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return cur.touches.Count; } }
		public static Touch GetTouch(int index) { return cur.touches[index]; }
		/// <summary>
		/// A frame carries a single button number, so only one mouse button can report down or up
		/// per frame, unlike Unity, which tracks each button separately.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == cur.mouseButton && cur.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == cur.mouseButton && cur.mouseUp; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return cur.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return cur.keysUp.Contains(key); }
		public static Vector3 acceleration { get { return Engine.acceleration; } }
		public static DeviceOrientation deviceOrientation { get { return Engine.deviceOrientation; } }
		public static LocationService location { get { return loc; } }

		/// <summary>GUI coordinates (top-left origin) of this frame's click, or null.</summary>
		internal static Vector2? Engine_GUIClick { get { return cur.guiClick; } }

		/// <summary>Takes the next queued frame of input (or an empty one).</summary>
		internal static void Engine_BeginFrame()
		{
			cur = queue.Count > 0 ? queue.Dequeue() : new Frame();
			if (cur.mouse != null) mousePosition = cur.mouse.Value;
			foreach (KeyCode k in cur.keysDown) held.Add(k);
			foreach (KeyCode k in cur.keysUp) held.Remove(k);
			loc.Engine_Update();
		}

		internal static void Engine_Reset()
		{
			queue.Clear();
			cur = new Frame();
			held.Clear();
			mousePosition = Vector3.zero;
			loc = new LocationService();
			Engine.location = null;
			Engine.acceleration = new Vector3(0, 0, -1);
			Engine.deviceOrientation = DeviceOrientation.LandscapeLeft;
		}
	}
}
