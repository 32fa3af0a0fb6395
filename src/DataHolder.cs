
namespace ObroVik
{
	/// <summary>
	/// Holds the data assets loaded from Resources/Data and the build version shown in debug
	/// builds.
	/// </summary>
	public class DataHolder : Singleton<DataHolder>
	{
		public ScriptableGeneralData generalData;
		public ScriptableStatisticsData statisticsData;
		public ScriptablePSDKData psdkData;
		public string buildVersion;

		/// <summary>
		/// A missing asset leaves its field null.
		/// </summary>
		public void LoadData(string version)
		{
			buildVersion = version;
			generalData = TTResourceLoader.GetData<ScriptableGeneralData>("GeneralData");
			statisticsData = TTResourceLoader.GetData<ScriptableStatisticsData>("StatisticsData");
			psdkData = TTResourceLoader.GetData<ScriptablePSDKData>("PSDKData");
		}
	}
}
