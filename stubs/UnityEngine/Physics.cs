// Stand-in for Unity's physics (Physics, Collider, BoxCollider, Rigidbody): ray tests against box colliders and plain velocity integration (no gravity: the scripts switch it off).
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
		internal virtual bool Engine_Raycast(Ray ray, float maxDistance, out RaycastHit hit) { hit = new RaycastHit(); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// slab test in the box's own space (position, rotation, lossyScale of the transform)
		internal override bool Engine_Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 s = transform.lossyScale, o = inv * (ray.origin - transform.position), d = inv * ray.direction;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(s[i]) < 1e-12f) return false;
				float oi = o[i] / s[i], di = d[i] / s[i], hi = Math.Abs(size[i]) / 2, lo = -hi;
				if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			if (tMin < 0 || tMin > maxDistance) return false; // starting inside does not hit, as in Unity
			hit = new RaycastHit { point = ray.GetPoint(tMin), distance = tMin, collider = this };
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public bool useGravity;
		bool kinematic;
		/// <summary>A body made kinematic stops: it keeps no velocity for when it is moved by physics again.</summary>
		public bool isKinematic { get { return kinematic; } set { kinematic = value; if (value) velocity = Vector3.zero; } }
		public RigidbodyConstraints constraints;
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }
		/// <summary>Every collider of an active scene object on a layer in the mask that the ray meets, nearest first.</summary>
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
					if (c.Engine_Raycast(ray, distance, out h)) hits.Add(h);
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
				Vector3 v = b.velocity;
				for (int i = 0; i < 3; i++) if ((b.constraints & (RigidbodyConstraints)((int)RigidbodyConstraints.FreezePositionX << i)) != 0) v[i] = 0;
				b.velocity = v * (1f / (1f + b.drag * dt));
				if (b.velocity != Vector3.zero) b.transform.position += b.velocity * dt;
			}
		}
	}
}
