// Stand-in for the Unity engine (the host program): float maths.
using M = System.Math;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)M.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Epsilon = float.Epsilon;

		public static float Abs(float f) { return M.Abs(f); }
		public static int Abs(int i) { return M.Abs(i); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		public static float Floor(float f) { return (float)M.Floor(f); }
		public static float Ceil(float f) { return (float)M.Ceiling(f); }
		public static float Round(float f) { return (float)M.Round(f); }
		public static int FloorToInt(float f) { return (int)M.Floor(f); }
		public static int CeilToInt(float f) { return (int)M.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)M.Round(f); }
		public static float Sqrt(float f) { return (float)M.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)M.Pow(f, p); }
		public static float Sin(float f) { return (float)M.Sin(f); }
		public static float Cos(float f) { return (float)M.Cos(f); }
		public static float Tan(float f) { return (float)M.Tan(f); }
		public static float Asin(float f) { return (float)M.Asin(f); }
		public static float Acos(float f) { return (float)M.Acos(f); }
		public static float Atan(float f) { return (float)M.Atan(f); }
		public static float Atan2(float y, float x) { return (float)M.Atan2(y, x); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
		public static bool Approximately(float a, float b) { return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8); }
	}
}
