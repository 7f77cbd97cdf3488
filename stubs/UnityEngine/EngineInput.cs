// Stand-in for the device's input (not a Unity API): the host queues taps, drags, keys, acceleration and GPS here.
namespace UnityEngine
{
	public static partial class Engine
	{
		public static Vector3 acceleration = new Vector3(0, 0, -1);
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		/// <summary>The GPS position Input.location reports; null: no fix, the service never gets Running.</summary>
		public static LocationInfo? location;

		static bool Touches { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

		static Input.Frame Queue(Vector2 gui, TouchPhase phase, int button = 0)
		{
			Vector2 p = new Vector2(gui.x, screenHeight - gui.y);
			Input.Frame f = new Input.Frame { mouse = p, mouseButton = button, mouseDown = phase == TouchPhase.Began, mouseUp = phase == TouchPhase.Ended };
			if (Touches && button == 0) f.touches.Add(new Touch { position = p, phase = phase });
			Input.queue.Enqueue(f);
			return f;
		}

		/// <summary>A tap at GUI coordinates (top-left origin): touch Began / mouse down on one frame, Ended / mouse up and the GUI click on the next.</summary>
		public static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Queue(p, TouchPhase.Began);
			Queue(p, TouchPhase.Ended).guiClick = p;
		}

		/// <summary>A drag in GUI coordinates: Began at (x1,y1), Moved over steps frames, Ended at (x2,y2); gives no GUI click.
		/// The mouse button is 0 (left; also a touch) or 1 (right; mouse only).</summary>
		public static void Drag(float x1, float y1, float x2, float y2, int steps = 10, int button = 0)
		{
			Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
			Queue(a, TouchPhase.Began, button);
			for (int i = 1; i <= steps; i++) Queue(a + (b - a) * ((float)i / steps), TouchPhase.Moved, button);
			Queue(b, TouchPhase.Ended, button);
		}

		/// <summary>Two fingers in GUI coordinates: the first rests at first while the second moves from from to to over steps frames, then both lift.</summary>
		public static void TwoFingers(Vector2 first, Vector2 from, Vector2 to, int steps = 5)
		{
			QueueTouches(Finger(0, first, TouchPhase.Began));
			for (int i = 0; i <= steps + 1; i++)
				QueueTouches(Finger(0, first, TouchPhase.Stationary), Finger(1, Vector2.Lerp(from, to, (float)i / steps), i == 0 ? TouchPhase.Began : i <= steps ? TouchPhase.Moved : TouchPhase.Ended));
			QueueTouches(Finger(0, first, TouchPhase.Ended));
		}

		/// <summary>A touch of finger id at GUI coordinates (top-left origin), for QueueTouches.</summary>
		public static Touch Finger(int id, Vector2 gui, TouchPhase phase) { return new Touch { fingerId = id, position = new Vector2(gui.x, screenHeight - gui.y), phase = phase }; }

		/// <summary>Queues one frame holding exactly these touches (screen coordinates, bottom-left origin); the mouse follows the first.</summary>
		public static void QueueTouches(params Touch[] touches)
		{
			Input.Frame f = new Input.Frame();
			if (touches.Length > 0)
			{
				f.mouse = touches[0].position;
				f.mouseDown = touches[0].phase == TouchPhase.Began;
				f.mouseUp = touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled;
			}
			if (Touches) f.touches.AddRange(touches);
			Input.queue.Enqueue(f);
		}

		/// <summary>A key press: GetKeyDown (and GetKey) on one frame, GetKeyUp on the next.</summary>
		public static void Key(KeyCode key)
		{
			Input.Frame down = new Input.Frame(), up = new Input.Frame();
			down.keysDown.Add(key);
			up.keysUp.Add(key);
			Input.queue.Enqueue(down);
			Input.queue.Enqueue(up);
		}

		public static void SetLocation(float latitude, float longitude)
		{
			location = new LocationInfo { latitude = latitude, longitude = longitude };
		}
	}
}
