using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Picks light mode on devices with little memory and starts the passive scenery.
	/// </summary>
	public class PerformanceLevelController : MonoBehaviour
	{
		public static bool isLightMode;

		public FloorManager floorManager;
		public SpectrumManager spectrumManager;
		/// <summary>
		/// Devices with less memory than this (in MB) use light mode.
		/// </summary>
		public int lightModeMemorySize = 2048;

		public void Initialize()
		{
			isLightMode = SystemInfo.systemMemorySize < lightModeMemorySize;
			Debug.Log("PerformanceLevelController memory=" + SystemInfo.systemMemorySize + " isLightMode=" + isLightMode);

			// StartPassive builds the floor only on its first call.
			floorManager.StartPassive();
			if (isLightMode)
			{
				spectrumManager.SetLightMode();
			}
		}
	}
}
