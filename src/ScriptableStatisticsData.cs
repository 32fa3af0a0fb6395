using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// The achievements, grouped in categories. Loaded from Resources/Data/StatisticsData.
	/// </summary>
	public class ScriptableStatisticsData : ScriptableObject
	{
		public List<AchivCategoryData> achivCategories = new List<AchivCategoryData>();
	}
}
