using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObroVik
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// Reads the x_y form written by DebugParam.ToString, e.g. "1.5_2".
		/// </summary>
		public static Vector2 PlayerPrefToVector2(this string value)
		{
			string[] parts = value.Split('_');
			return new Vector2(float.Parse(parts[0]), float.Parse(parts[1]));
		}

		/// <summary>
		/// Reads the x_y_z form written by DebugParam.ToString, e.g. "1_2_3".
		/// </summary>
		public static Vector3 PlayerPrefToVector3(this string value)
		{
			string[] parts = value.Split('_');
			return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
		}

		/// <summary>
		/// Up to count different elements in random order; fewer when the list is shorter.
		/// </summary>
		public static List<T> SelectRandom<T>(this IEnumerable<T> list, int count)
		{
			return list.OrderBy(x => Random.value).Take(count).ToList();
		}
	}
}
