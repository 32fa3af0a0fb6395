/*
 * Reports a connection whenever Unity's reachability is anything but NotReachable.
 */
using UnityEngine;

namespace ObroVik
{
	public class NetworkCheck : MonoBehaviour
	{
		public bool HasInternetConnection()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
