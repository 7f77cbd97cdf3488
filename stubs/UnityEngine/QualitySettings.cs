// Stand-in for UnityEngine.QualitySettings: remembers the antialiasing asked for; a quality level changes nothing, as nothing is drawn.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
}
