// Stand-in for UnityEngine.Time: the simulated clock the engine stand-in advances a fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		public static float deltaTime { get { return Engine.frameStep; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}
}
