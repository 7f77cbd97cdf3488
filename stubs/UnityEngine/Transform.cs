// Stand-in for UnityEngine.Transform: local position/rotation/scale, world values through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		internal Transform() { }

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the scales component by component and ignores rotation, unlike Unity, whose
		/// lossyScale also reflects a rotated parent with non-uniform scale; the parent setter's
		/// scale restore uses this value.
		/// </summary>
		public Vector3 lossyScale { get { return parentT == null ? localScale : Mul(parentT.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

		/// <summary>Setting it keeps the world position, rotation and (as far as possible) scale.</summary>
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (!value) value = null;
				if (ReferenceEquals(value, parentT)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				gameObject.ChangeActive(() => { parentT?.children.Remove(this); parentT = value; value?.children.Add(this); });
				position = p; rotation = r;
				localScale = value == null ? s : Div(s, value.lossyScale);
			}
		}
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
		/// <summary>Child by name or by a "a/b" path below this transform (inactive ones too).</summary>
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		/// <summary>This transform and all below it, depth first.</summary>
		internal List<Transform> Self()
		{
			var l = new List<Transform> { this };
			for (int i = 0; i < l.Count; i++) l.InsertRange(i + 1, l[i].children);
			return l;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localPosition + localRotation * Mul(localScale, p);
			return parentT == null ? local : parentT.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}

		public void LookAt(Vector3 worldPosition)
		{
			var f = worldPosition - position;
			if (f.sqrMagnitude > 0) rotation = Quaternion.LookRotation(f);
		}
	}
}
