using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Store items and their in-app purchase ids. Loaded from Resources/Data/PSDKData.
	/// </summary>
	public class ScriptablePSDKData : ScriptableObject
	{
		public List<StoreItemData> storeItems = new List<StoreItemData>();

		public bool IsIOS
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
		}

		/// <summary>
		/// Google Play, that is Android.
		/// </summary>
		public bool IsGP
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		/// <summary>
		/// An unknown iap id gives an empty string.
		/// </summary>
		public string GetItemIdOfIapId(string iapId)
		{
			foreach (StoreItemData item in storeItems)
			{
				if (item.iapId == iapId)
				{
					return item.itemId;
				}
			}
			return string.Empty;
		}
	}
}
