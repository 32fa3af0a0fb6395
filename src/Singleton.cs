using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Gives the one object of type T: the scene's own, else a new GameObject named after T with T
	/// added.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so it is looked up again.
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return instance;
			}
		}
	}
}
