namespace ObroVik
{
	/// <summary>
	/// Counts of one stat: in the current run, in the current row, in total, and the best run and
	/// row so far. The changed flags mark maxima not yet saved.
	/// </summary>
	public class StatState
	{
		public string id;
		public int valueInRun;
		public int valueInRow;
		public int valueTotal;
		public int maxInRun;
		public int maxInRow;
		public bool maxInRunChanged;
		public bool maxInRowChanged;

		public StatState(string statId)
		{
			id = statId;
		}

		public int MaxInRun
		{
			get { return maxInRun; }
		}

		public int MaxInRow
		{
			get { return maxInRow; }
		}

		public void DebugReset()
		{
			valueInRun = 0;
			valueInRow = 0;
			valueTotal = 0;
			maxInRun = 0;
			maxInRow = 0;
			maxInRunChanged = false;
			maxInRowChanged = false;
		}
	}
}
