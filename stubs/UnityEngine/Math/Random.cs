// Stand-in for UnityEngine.Random: a seedable xorshift128 generator (fixed default seed, so runs repeat).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s0;
		private static uint s1;
		private static uint s2;
		private static uint s3;
		private static int currentSeed;

		static Random()
		{
			InitState(0);
		}

		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			currentSeed = seed;
			// The four state words are filled by this mixing function, so a given seed yields a
			// different sequence than Unity gives for the same seed.
			uint x = (uint)seed;
			s0 = Mix(ref x);
			s1 = Mix(ref x);
			s2 = Mix(ref x);
			s3 = Mix(ref x);
		}

		private static uint Mix(ref uint x)
		{
			x += 0x9E3779B9u;
			uint z = x;
			z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
			z = (z ^ (z >> 13)) * 0xC2B2AE35u;
			return z ^ (z >> 16);
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// In [0, 1], both ends included, as Unity's.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// The maximum is excluded; a reversed range yields values in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max > min)
			{
				return min + (int)(NextUInt() % (uint)(max - min));
			}
			return min - (int)(NextUInt() % (uint)(min - max));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 dir = OnSphere();
				float r = (float)Math.Pow(value, 1.0 / 3.0);
				return dir * r;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = value * 2.0 * Math.PI;
				float r = (float)Math.Sqrt(value);
				return new Vector2((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r);
			}
		}

		private static Vector3 OnSphere()
		{
			float z = value * 2f - 1f;
			double angle = value * 2.0 * Math.PI;
			float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
			return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
		}
	}
}
