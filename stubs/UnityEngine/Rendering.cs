// Stand-in for Unity's rendering types (Renderer, MeshRenderer, MeshFilter, SkinnedMeshRenderer, Mesh, Material, Shader, TextMesh, Gizmos): data only, nothing is drawn.
namespace UnityEngine
{
	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		internal Renderer owner; // the renderer this instance was copied for
		public Material(string contents) { } // shader source: nothing is drawn
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		public Bounds bounds;
		internal MeshFilter owner; // the filter this instance was copied for
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } } // as in Unity, setting triangles recalculates the bounds
		public void RecalculateBounds()
		{
			bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts) bounds.Encapsulate(v);
		}
		public void RecalculateNormals() { } // nothing reads normals here
		internal Mesh Engine_Copy()
		{
			return new Mesh { name = name + " Instance", verts = verts, uvs = uvs, tris = tris, bounds = bounds };
		}
		/// <summary>A box of the given size centred on the origin (8 corners, 12 triangles).</summary>
		internal static Mesh Engine_Box(Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
			Mesh m = new Mesh { name = "Box", verts = v, uvs = new Vector2[8],
				tris = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
			m.RecalculateBounds();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>As in Unity, the first read gives this filter its own copy of the shared mesh.</summary>
		public Mesh mesh
		{
			get { if (sharedMesh != null && sharedMesh.owner != this) { sharedMesh = sharedMesh.Engine_Copy(); sharedMesh.owner = this; } return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		Material[] mats = new Material[0];
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value != null ? (Material[])value.Clone() : new Material[0]; } }
		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		/// <summary>As in Unity, the first read of material(s) gives this renderer its own copies.</summary>
		public Material[] materials
		{
			get { Own(); return (Material[])mats.Clone(); }
			set { sharedMaterials = value; }
		}
		public Material material
		{
			get { Own(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		void Own()
		{
			if (mats.Length == 0) mats = new Material[] { new Material("Default-Diffuse") { name = "Default-Diffuse" } };
			for (int i = 0; i < mats.Length; i++)
				if (mats[i] != null && mats[i].owner != this) mats[i] = new Material(mats[i]) { name = mats[i].name.EndsWith(" (Instance)") ? mats[i].name : mats[i].name + " (Instance)", owner = this };
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
