// Stand-in for the Unity engine (UnityEngine.Random): seedable pseudo-random numbers; written from the game's callers and Unity's documented behaviour.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int _seed = Environment.TickCount;
		static System.Random _rnd = new System.Random(_seed);

		public static int seed { get => _seed; set { _seed = value; _rnd = new System.Random(value); } }

		public static float value => (float)_rnd.NextDouble();
		// float: min and max inclusive
		public static float Range(float min, float max) { double t = _rnd.Next(0, 0x1000001) / (double)0x1000000; return (float)(min + (max - min) * t); }
		// int: min inclusive, max exclusive (min when equal)
		public static int Range(int min, int max) => min == max ? min : min + (int)Math.Floor(_rnd.NextDouble() * (max - (double)min));

		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
	}
}
