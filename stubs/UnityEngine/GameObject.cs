// Stand-in for UnityEngine.GameObject: components, tag, layer, activity, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool prefab, keep, activeSelfField = true;
		Transform _transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			this.prefab = prefab;
			_transform = (Transform)NewComponent(typeof(Transform));
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		internal bool InScene { get { return !destroyed && !_transform.root.gameObject.prefab; } }

		public bool activeSelf { get { return activeSelfField; } internal set { activeSelfField = value; } }
		public bool activeInHierarchy
		{
			get { return activeSelfField && (_transform.parentT == null || _transform.parentT.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) { ChangeActive(() => activeSelfField = value); }
		public void SetActiveRecursively(bool state)
		{
			ChangeActive(() => { foreach (var t in _transform.Self()) t.gameObject.activeSelfField = state; });
		}
		/// <summary>Runs a change and sends the activation messages to every object of this subtree whose activeInHierarchy it flipped.</summary>
		internal void ChangeActive(Action change)
		{
			var all = _transform.Self();
			var before = all.ConvertAll(t => t.gameObject.activeInHierarchy);
			change();
			for (int i = 0; i < all.Count; i++)
				if (all[i].gameObject.activeInHierarchy != before[i]) Engine.ActiveChanged(all[i].gameObject, !before[i]);
		}

		internal Component NewComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			// as Unity: the bare MonoBehaviour is no script of its own, so it is refused
			if (componentType == typeof(MonoBehaviour)) { Debug.LogError("AddComponent with MonoBehaviour is not allowed. Create a class that derives from MonoBehaviour and add it instead."); return null; }
			var c = NewComponent(componentType);
			if (c is MonoBehaviour m && InScene && activeInHierarchy) Engine.Wake(m);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			var l = new List<T>();
			foreach (var c in components) if (c is T t) l.Add(t);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var l = new List<T>();
			foreach (var t in _transform.Self())
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components) if (c is T x) l.Add(x);
			return l.ToArray();
		}
		/// <summary>
		/// Any string is compared as it stands, so an undefined tag simply gives false, whereas
		/// Unity reports an error for a tag that is not defined in the tag manager.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string methodName) { Engine.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, false, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, true, value, options); }

		public static GameObject Find(string name)
		{
			// The name is matched exactly against whole object names, whereas Unity's Find also
			// accepts a path with '/' separators to reach a child.
			foreach (var g in Engine.SceneObjects()) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			var a = FindGameObjectsWithTag(tag);
			return a.Length > 0 ? a[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			// An undefined tag gives an empty array here, whereas Unity throws for it.
			foreach (var g in Engine.SceneObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
			return l.ToArray();
		}
	}
}
