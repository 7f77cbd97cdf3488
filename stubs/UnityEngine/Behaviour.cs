// Stand-in for UnityEngine.Behaviour, MonoBehaviour, coroutines and their yield instructions.
using System.Collections;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Behaviour : Component
	{
		internal bool enabledSelf = true, awoken, started;

		/// <summary>Switching it on an awake, active behaviour sends OnEnable/OnDisable.</summary>
		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value) return;
				enabledSelf = value;
				if (awoken && !destroyed && gameObject.activeInHierarchy && gameObject.InScene) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return Engine.StartCoroutine(this, methodName, value); }
		/// <summary>Stops the coroutines this behaviour started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.name == methodName) c.done = true;
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal object wait;
		internal int frame;
		internal double since;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
