// Stand-in for Unity's Camera: projection math between screen, viewport and world; rendering draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, orthographicSize = 5;
		public bool orthographic;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		/// <summary>The camera fills the screen.</summary>
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1; } }

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.SceneObjects())
				{
					if (!g.activeInHierarchy || !g.CompareTag("MainCamera")) continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public RenderTexture targetTexture;
		/// <summary>Nothing is drawn: the target is cleared to the background colour.</summary>
		public void Render() { if (targetTexture != null) targetTexture.pixels.Engine_Fill(backgroundColor); }
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }

		float tanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		// camera space: x right, y up, z along transform.forward
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (orthographic) return new Vector3(0.5f + l.x / (orthographicSize * aspect) * 0.5f, 0.5f + l.y / orthographicSize * 0.5f, l.z);
			return new Vector3(0.5f + l.x / (l.z * tanHalf * aspect) * 0.5f, 0.5f + l.y / (l.z * tanHalf) * 0.5f, l.z);
		}
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 l = Local(v);
			if (orthographic) { l.z = nearClipPlane; return new Ray(transform.position + transform.rotation * l, transform.forward); }
			return new Ray(transform.position + transform.rotation * (l * nearClipPlane), transform.rotation * l);
		}
		// a viewport point at depth 1 (perspective) or at the orthographic plane
		Vector3 Local(Vector3 v)
		{
			float x = 2 * v.x - 1, y = 2 * v.y - 1;
			if (orthographic) return new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0);
			return new Vector3(x * tanHalf * aspect, y * tanHalf, 1);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}
}
