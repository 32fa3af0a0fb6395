namespace ObroVik
{
	/// <summary>
	/// The player's settings, kept in PlayerPrefs. Music, sound and vibration are on until turned
	/// off.
	/// </summary>
	public static class TTUserSettings
	{
		public static bool MusicOn
		{
			get { return TTPlayerPrefs.GetBool("MusicOn", true); }
			set { TTPlayerPrefs.SetBool("MusicOn", value); }
		}

		public static bool SfxOn
		{
			get { return TTPlayerPrefs.GetBool("SfxOn", true); }
			set { TTPlayerPrefs.SetBool("SfxOn", value); }
		}

		public static bool VibratesOn
		{
			get { return TTPlayerPrefs.GetBool("VibratesOn", true); }
			set { TTPlayerPrefs.SetBool("VibratesOn", value); }
		}

		public static bool PurchasesRestored
		{
			get { return TTPlayerPrefs.GetBool("PurchasesRestored", false); }
			set { TTPlayerPrefs.SetBool("PurchasesRestored", value); }
		}
	}
}
