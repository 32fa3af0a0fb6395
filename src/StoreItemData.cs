using System;

namespace ObroVik
{
	/// <summary>
	/// A store item of the game (e.g. noads) and its in-app purchase id.
	/// </summary>
	[Serializable]
	public class StoreItemData
	{
		public string itemId;
		public string iapId;
	}
}
