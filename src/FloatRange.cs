using System;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// A float interval from min to max.
	/// </summary>
	[Serializable]
	public struct FloatRange
	{
		public float min;
		public float max;

		public FloatRange(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public static FloatRange ZeroOne
		{
			get { return new FloatRange(0, 1); }
		}

		public float Clamp(float value)
		{
			return Mathf.Clamp(value, min, max);
		}

		/// <summary>
		/// t is clamped to 0..1, so 0 gives min and 1 gives max.
		/// </summary>
		public float Lerp(float t)
		{
			return Mathf.Lerp(min, max, t);
		}
	}
}
