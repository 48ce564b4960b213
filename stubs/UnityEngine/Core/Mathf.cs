// Stand-in for the Unity engine: Mathf (float maths) and Random (seedable, for deterministic runs).
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public static float Abs (float f) => Math.Abs (f);
		public static float Sin (float f) => (float)Math.Sin (f);
		public static float Cos (float f) => (float)Math.Cos (f);
		public static float Max (float a, float b) => Math.Max (a, b);
	}

	public sealed class Random
	{
		static System.Random rng = new System.Random (0);

		/// <summary>Seeds the generator, so a run can be repeated.</summary>
		public static void InitState (int seed) => rng = new System.Random (seed);

		/// <summary>min to max, both included.</summary>
		public static float Range (float min, float max) => min + (float)rng.NextDouble () * (max - min);

		/// <summary>min included, max excluded (min when max &lt;= min).</summary>
		public static int Range (int min, int max) => max <= min ? min : rng.Next (min, max);
	}
}
