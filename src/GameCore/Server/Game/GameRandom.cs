/*
 * Wraps one System.Random instance to give chance rolls and integer or float values spread around
 * a base value or drawn from a range; every method draws from the same generator.
 */
using System;
using GameCore.Common;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.Server.Game
{
	public class GameRandom
	{
		private System.Random random = new System.Random();

		public bool RollFiftyFifty()
		{
			return RollWithChance(0.5);
		}

		public bool RollWithChance(double chance)
		{
			return random.NextDouble() <= chance;
		}

		public int GetRandom(int baseValue, int dispersion)
		{
			// Next(2 * dispersion) yields 0 to 2 * dispersion - 1, so base 10 with dispersion 3
			// gives 7 to 12.
			return baseValue - dispersion + random.Next(dispersion * 2);

		}

		public float GetRandom(float baseValue, float dispersion, float scale)
		{
			// Number of scale-sized steps in the span; base 10, dispersion 1 and scale 0.5 give 4
			// steps and results 9, 9.5, 10 or 10.5.
			var rand = Mathf.RoundToInt((dispersion * 2) / scale);

			return (baseValue - dispersion) + random.Next(rand) * scale;
		}

		public float GetRandomFromRange(float min, float max)
		{
			return min + (max - min) * (float)random.NextDouble();
		}

		public int GetRandomFromRange(int min, int max)
		{
			// max is inclusive here because Next's upper bound is exclusive; the one-argument
			// overload below returns 0 to max - 1.
			return random.Next(min, max + 1);
		}

		public int GetRandomFromRange(int max)
		{
			return random.Next(0, max);
		}
	}
}
