using System;

namespace ObroVik
{
	/// <summary>
	/// An int interval from min to max, both included.
	/// </summary>
	[Serializable]
	public struct IntRange
	{
		public int min;
		public int max;

		public IntRange(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// A new random value on each read, from min to max inclusive.
		/// </summary>
		public int Random
		{
			get { return UnityEngine.Random.Range(min, max + 1); }
		}
	}
}
