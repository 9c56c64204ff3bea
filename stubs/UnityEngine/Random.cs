// Stand-in for the Unity engine (UnityEngine): Random, a seeded generator (Unity 4 API: settable seed; int Range excludes max).
namespace UnityEngine
{
	public sealed class Random
	{
		static int s_seed = System.Environment.TickCount;
		static System.Random s_rng = new System.Random(s_seed);

		public static int seed
		{
			get { return s_seed; }
			// A seed gives System.Random numbers here, not Unity's own.
			set { s_seed = value; s_rng = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value { get { return s_rng.Next(0x1000001) / (float)0x1000000; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (max > min) return s_rng.Next(min, max);
			if (max < min) return (int)(min - (long)(s_rng.NextDouble() * ((long)min - max)));
			return min;
		}
	}
}
