/*
 * Groups achievements into one category; ScriptableStatisticsData holds the list of categories.
 */
using System;
using System.Collections.Generic;

namespace ObroVik
{
	[Serializable]
	public class AchivCategoryData
	{
		public List<AchivData> achivs = new List<AchivData>();
	}
}
