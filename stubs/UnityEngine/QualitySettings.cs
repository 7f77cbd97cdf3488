// Stand-in for UnityEngine.QualitySettings: remembers the level and antialiasing asked for.
namespace UnityEngine
{
	public static class QualitySettings
	{
		internal static int level = 2;
		public static int antiAliasing;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}
}
