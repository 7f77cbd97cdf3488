// Stand-in for Unity's Light: its settings only, nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 0.5f;
	}
}
