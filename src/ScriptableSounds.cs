using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// The sound effects, found by id or by name.
	/// </summary>
	public class ScriptableSounds : ScriptableObject
	{
		public List<SoundData> sounds = new List<SoundData>();
	}
}
