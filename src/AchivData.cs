using System;
using System.Collections.Generic;

namespace ObroVik
{
	/// <summary>
	/// One achievement: reached when all its conditions pass. With allowInRun false it is checked
	/// only outside a run.
	/// </summary>
	[Serializable]
	public class AchivData
	{
		public string id;
		public bool allowInRun;
		public List<AchivConditionData> conditions = new List<AchivConditionData>();
	}
}
