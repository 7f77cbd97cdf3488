// Stand-in for UnityEngine.Object: name, null-on-destroy equality, Instantiate/Destroy/Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed, dying;

		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>Called by the engine once when the object is destroyed.</summary>
		protected internal virtual void OnEngineDestroy() { }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		/// <summary>Clones a GameObject (or a component's GameObject) with its children and components into the scene; other objects are copied.</summary>
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var g = original as GameObject ?? (original as Component)?.gameObject;
			if (g == null)
			{
				var o = (Object)original.MemberwiseClone();
				o.destroyed = o.dying = false;
				o.name = original.name + "(Clone)";
				return o;
			}
			var cl = new Cloner();
			var pairs = new List<(Component from, Component to)>();
			var root = CloneObject(g, null, cl, pairs);
			root.name = g.name + "(Clone)";
			var t = root.transform;
			t.localPosition = position ?? g.transform.position;
			t.localRotation = rotation ?? g.transform.rotation;
			t.localScale = g.transform.lossyScale;
			foreach (var (from, to) in pairs)
			{
				if (from is Transform) continue;
				for (var ty = from.GetType(); ty != typeof(Component) && ty != typeof(Behaviour); ty = ty.BaseType)
					foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, cl.Map(f.GetValue(from)));
				if (from is Behaviour b) ((Behaviour)to).enabledSelf = b.enabledSelf;
			}
			foreach (var x in t.Self()) if (x.gameObject.activeInHierarchy) Engine.ActiveChanged(x.gameObject, true);
			return (Object)cl.Map(original);
		}

		class Cloner
		{
			public Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			public object Map(object v)
			{
				if (v == null) return null;
				if (map.TryGetValue(v, out var m)) return m;
				if (v is Array a && !a.GetType().GetElementType().IsPrimitive)
				{
					var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i)), i);
					return n;
				}
				var t = v.GetType();
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var l = (IList)Activator.CreateInstance(t);
					foreach (var e in (IList)v) l.Add(Map(e));
					return l;
				}
				return v;
			}
		}

		static GameObject CloneObject(GameObject o, Transform parent, Cloner cl, List<(Component, Component)> pairs)
		{
			var g = new GameObject(o.name, false);
			cl.map[o] = g;
			g.tag = o.tag; g.layer = o.layer; g.activeSelf = o.activeSelf;
			var t = g.transform;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			t.localPosition = o.transform.localPosition; t.localRotation = o.transform.localRotation; t.localScale = o.transform.localScale;
			foreach (var c in o.components)
			{
				var n = c is Transform ? t : g.NewComponent(c.GetType());
				cl.map[c] = n;
				pairs.Add((c, n));
			}
			foreach (var ch in o.transform.children) CloneObject(ch.gameObject, t, cl, pairs);
			return g;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.pendingDestroy.Add((obj, Engine.time + t));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored here, so both overloads destroy alike; in
		/// Unity, destroying an asset is refused with an error unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			// Unlike Unity, which only warns and does nothing for an object that is not a root,
			// this stub marks the root of its hierarchy to be kept.
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			var a = FindObjectsOfType(type);
			return a.Length > 0 ? a[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var g in Engine.SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (var c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			var r = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) r.SetValue(found[i], i);
			return (Object[])r;
		}
	}
}
