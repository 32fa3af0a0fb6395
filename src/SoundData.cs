using System;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// One sound effect of ScriptableSounds.
	/// </summary>
	[Serializable]
	public class SoundData
	{
		public string soundName;
		public SoundId soundId;
		public AudioClip clip;

		public AudioClip GetSound()
		{
			return clip;
		}
	}
}
