// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Unity engine): float maths and the random source.
using System;

namespace UnityEngine {
	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public static class Random {
		static System.Random _rnd = new System.Random();
		// Integers: max is exclusive (min when max <= min). Floats: both ends inclusive.
		public static int Range(int min, int max) { return max <= min ? min : _rnd.Next(min, max); }
		/// <summary>
		/// NextDouble is below 1, so max comes only from float rounding; Unity includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)_rnd.NextDouble() * (max - min); }
	}
}
