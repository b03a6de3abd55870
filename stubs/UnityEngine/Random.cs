// Stand-in for the Unity engine (the host program): random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRand = new System.Random(0);

		public static void InitState(int seed) { sRand = new System.Random(seed); }
		public static float Range(float min, float max) { return min + (max - min) * (float)sRand.NextDouble(); }
	}
}
