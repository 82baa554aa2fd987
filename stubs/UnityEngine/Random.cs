// Stand-in for the Unity engine's Random: a global generator that repeats its sequence for a given seed.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Global random numbers. The whole state is the seed: reading it and setting it back later
	/// replays the same sequence from that point.
	/// </summary>
	public static class Random
	{
		private static uint state = (uint)Environment.TickCount;

		public static int seed
		{
			get { return (int)state; }
			set { state = (uint)value; }
		}

		/// <summary>A number in 0..1, both ends included.</summary>
		public static float value
		{
			get { return (Next() & 0xFFFFFF) / 16777215f; }
		}

		/// <summary>A number in min..max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>A number from min up to but not including max (from max + 1 to min when max is below min).</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			long span = Math.Abs((long)max - min);
			long step = Next() % span;
			return (int)(max > min ? min + step : min - step);
		}

		/// <summary>One step of a 32-bit permuted congruential generator.</summary>
		private static uint Next()
		{
			state = state * 747796405u + 2891336453u;
			uint word = ((state >> (int)((state >> 28) + 4u)) ^ state) * 277803737u;
			return (word >> 22) ^ word;
		}
	}
}
