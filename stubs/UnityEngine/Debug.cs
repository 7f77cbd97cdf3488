// Stand-in for UnityEngine.Debug: messages go to Engine.log and Engine.onLog.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Engine.AddLog(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Engine.AddLog("Warning: " + message); }
		public static void LogError(object message) { Engine.AddLog("Error: " + message); }
	}
}
