using System;

namespace ObroVik
{
	/// <summary>
	/// A stat's value in the run, in the current row or in total must reach value.
	/// </summary>
	[Serializable]
	public class AchivConditionData
	{
		public enum Type { InRun, InRow, Total }

		public string id;
		public Type type;
		public int value;

		public bool CheckCond(int statValue)
		{
			return statValue >= value;
		}
	}
}
