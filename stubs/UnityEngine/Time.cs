// Stand-in for the Unity engine (the host program): frame time, 30 frames a second.
namespace UnityEngine
{
	public static class Time
	{
		public static float fixedDeltaTime { get { return 1f / 30f; } }
		public static int frameCount { get; internal set; }
	}
}
