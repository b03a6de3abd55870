// Stand-in for the Unity engine (the host program): float maths.
using M = System.Math;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)M.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return M.Abs(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		public static float Floor(float f) { return (float)M.Floor(f); }
		public static int FloorToInt(float f) { return (int)M.Floor(f); }
		public static float Sqrt(float f) { return (float)M.Sqrt(f); }
		public static float Sin(float f) { return (float)M.Sin(f); }
		public static float Cos(float f) { return (float)M.Cos(f); }
		public static float Atan2(float y, float x) { return (float)M.Atan2(y, x); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
	}
}
