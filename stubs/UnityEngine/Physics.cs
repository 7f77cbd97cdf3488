// Stand-in for Unity's physics (Physics, Collider, BoxCollider, Rigidbody): ray tests against box colliders and plain velocity integration.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual bool Engine_Raycast(Ray ray, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// slab test in the box's own space (position, rotation, lossyScale of the transform)
		internal override bool Engine_Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 s = transform.lossyScale, o = inv * (ray.origin - transform.position), d = inv * ray.direction;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(s[i]) < 1e-12f) return false;
				float oi = o[i] / s[i], di = d[i] / s[i], lo = center[i] - Math.Abs(size[i]) / 2, hi = center[i] + Math.Abs(size[i]) / 2;
				if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; axis = i; sign = -Math.Sign(di); }
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			if (tMin < 0 || tMin > maxDistance || axis < 0) return false; // starting inside does not hit, as in Unity
			Vector3 n = Vector3.zero;
			n[axis] = sign * Math.Sign(s[axis]);
			hit = new RaycastHit { point = ray.GetPoint(tMin), distance = tMin, normal = (transform.rotation * n).normalized, collider = this };
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }
		/// <summary>Every enabled collider of an active scene object on a layer in the mask that the ray meets, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject g in Engine.SceneObjects())
			{
				if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Collider c in g.GetComponents<Collider>())
				{
					RaycastHit h;
					if (c.enabled && c.Engine_Raycast(ray, distance, out h)) hits.Add(h);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>One physics step: moves every non-kinematic rigidbody of the active scene by its velocity, damped by drag, within its constraints.</summary>
		internal static void Engine_Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.SceneObjects())
				if (g.activeInHierarchy) bodies.AddRange(g.GetComponents<Rigidbody>());
			foreach (Rigidbody b in bodies)
			{
				if (b == null || b.isKinematic) continue;
				RigidbodyConstraints c = b.constraints;
				if (b.useGravity) b.velocity += gravity * dt;
				b.velocity = Free(b.velocity, c, RigidbodyConstraints.FreezePositionX) * (1f / (1f + b.drag * dt));
				b.angularVelocity = Free(b.angularVelocity, c, RigidbodyConstraints.FreezeRotationX) * (1f / (1f + b.angularDrag * dt));
				if (b.velocity != Vector3.zero) b.transform.position += b.velocity * dt;
				float w = b.angularVelocity.magnitude;
				if (w > 0) b.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
			}
		}
		// zeroes the components frozen by the three flags starting at x
		static Vector3 Free(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints x)
		{
			for (int i = 0; i < 3; i++) if ((c & (RigidbodyConstraints)((int)x << i)) != 0) v[i] = 0;
			return v;
		}
	}
}
