/*
 * Tracks named integer statistics at three levels: the current run, the current streak ("in row")
 * and the all-time total. Totals and maxima are saved in player prefs, and achievements are
 * reported to the platform wrapper once all of their conditions pass. FindStat creates stats
 * lazily from saved values. CountStat updates every counter and checks only the achievements that
 * use the counted stat. OnRunEnter zeroes the run and streak counters. OnRunExit saves changed
 * values and rechecks every achievement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ObroVik
{
	/// <summary>
	/// Pairs an achievement's data with whether it has been reported; the id is copied from the
	/// data.
	/// </summary>
	public class AchivState
	{
		public string id;
		public AchivData achivData;
		public bool isReported;

		public AchivState(AchivData achiv)
		{
			id = achiv.id;
			achivData = achiv;
		}
	}
	
	public class TTStatisticsManager : TTBehaviour
	{
		private PSDKWrapper psdk;
		
		/// <summary>
		/// Filled only by FindStat, so a stat that was never requested is not reset or saved.
		/// </summary>
		private List<StatState> stats = new List<StatState>();
		private	List<AchivState> achivs = new List<AchivState>();

		private void Start()
		{
			psdk = Singleton<PSDKWrapper>.Instance;
			
			foreach(AchivCategoryData cat in dataHolder.statisticsData.achivCategories)
			{
				foreach (AchivData achiv in cat.achivs)
				{
					AchivState achivState = new AchivState(achiv);
					// Reported flags are kept across sessions, so achievements reported earlier
					// are skipped from the start.
					achivState.isReported =  TTPlayerPrefs.GetBool("Achiv_Reported_" + achivState.id,false);
					achivs.Add(achivState);
				}
			}
		}

		/// <summary>
		/// Returns the cached stat, or creates one whose total and maxima are loaded from prefs (0
		/// when the key is absent). Run and streak counts are not loaded.
		/// </summary>
		public StatState FindStat(string eventId)
		{
			StatState stat = stats.FirstOrDefault(s => s.id == eventId);
			if (stat != null) {
				return stat;
			}
			stat = new StatState(eventId);
			stat.valueTotal = TTPlayerPrefs.GetInt("Stat_Total_" + stat.id,0);
			stat.maxInRun =  TTPlayerPrefs.GetInt("Stat_MaxInRun_" + stat.id,0);
			stat.maxInRow =  TTPlayerPrefs.GetInt("Stat_MaxInRow_" + stat.id,0);
			stats.Add(stat);
			return stat;
		}
		public int GetStatValueInRun(string eventId)
		{
			return FindStat(eventId).valueInRun;
		}
		public int GetStatValueInRow(string eventId)
		{
			return FindStat(eventId).valueInRow;
		}
		public int GetStatValueTotal(string eventId)
		{
			return FindStat(eventId).valueTotal;
		}
		public int GetStatMaxInRun(string eventId)
		{
			return FindStat(eventId).MaxInRun;
		}
		public int GetStatMaxInRow(string eventId)
		{
			return FindStat(eventId).MaxInRow;
		}
		public void CountStat(string eventId, int value)
		{
			StatState stat = FindStat(eventId);
			stat.valueInRow += value;
			stat.valueInRun += value;
			stat.valueTotal += value;

			// Maxima only grow: with maxInRun 5 and a run count going from 4 to 7, the max becomes
			// 7 and is flagged for saving on run exit.
			if(stat.valueInRun > stat.maxInRun)
			{
				stat.maxInRun = stat.valueInRun;
				stat.maxInRunChanged = true;
			}

			if(stat.valueInRow > stat.maxInRow)
			{
				stat.maxInRow = stat.valueInRow;
				stat.maxInRowChanged = true;
			}

			CheckAchivements(eventId);
		}

		/// <summary>
		/// Overwrites only the streak counter; the streak maximum stays.
		/// </summary>
		public void ReportResetEventInRow(string eventId, int value = 0)
		{
			StatState stat = FindStat(eventId);
			stat.valueInRow = value;
		}

		public void ReportStopEventInRow(string eventId, int value = 0)
		{
			StatState stat = FindStat(eventId);
			stat.valueInRow = value;
		}

		/// <summary>
		/// An empty eventId checks every achievement. Otherwise only achievements with a condition
		/// on that stat are checked. All conditions must pass, each tested against the counter its
		/// type selects.
		/// </summary>
		private void CheckAchivements(string eventId = "")
		{
			foreach (AchivState achiv in achivs)
			{
				if (achiv.isReported)
				{
					continue;
				}

				// Achievements not allowed in a run wait until the session is over, for example
				// the recheck in OnRunExit.
				if (!achiv.achivData.allowInRun && IsInRunSession())
				{
					continue;
				}

				if (eventId.Length > 0 && achiv.achivData.conditions.Count(c => c.id == eventId) == 0)
				{
					continue;
				}

				bool allParamsOk = true;

				foreach (AchivConditionData cond in achiv.achivData.conditions)
				{
					StatState stat = FindStat(cond.id);

					if(cond.type == AchivConditionData.Type.InRun)
					{
						allParamsOk &= cond.CheckCond(stat.valueInRun);
					}

					if(cond.type == AchivConditionData.Type.InRow)
					{
						allParamsOk &= cond.CheckCond(stat.valueInRow);
					}

					if(cond.type == AchivConditionData.Type.Total)
					{
						allParamsOk &= cond.CheckCond(stat.valueTotal);
					}
				}

				if (allParamsOk)
				{
					ReportAchiv(achiv);
				}
			}
		}

		private void ReportAchiv(AchivState achiv)
		{
			// The reported flag is set only when the request succeeds, so a failed request is
			// tried again at the next check.
			if(psdk.RequestReportAchivement(achiv.id))
			{
				achiv.isReported = true;
				TTPlayerPrefs.SetBool("Achiv_Reported_" + achiv.id, true);
			}
		
		}
		
		/// <summary>
		/// Only cached stats are cleared; totals and maxima carry over between runs.
		/// </summary>
		public override void OnRunEnter()
		{
			foreach(StatState stat in stats)
			{
				stat.valueInRun = 0;
				stat.valueInRow = 0;
			}
		}

		public override void OnRunEnd()
		{
		}

		public override void OnRunExit()
		{
			foreach(StatState stat in stats)
			{
				// The total is written only if this stat counted something positive during the
				// run.
				if(stat.valueInRun>0)
				{
					TTPlayerPrefs.SetInt("Stat_Total_" + stat.id,stat.valueTotal);
				}
				if(stat.maxInRunChanged)
				{
					TTPlayerPrefs.SetInt("Stat_MaxInRun_" + stat.id,stat.maxInRun);
					stat.maxInRunChanged = false;
				}
				if(stat.maxInRowChanged)
				{
					TTPlayerPrefs.SetInt("Stat_MaxInRow_" + stat.id,stat.maxInRow);
					stat.maxInRowChanged = false;
				}
			}
			
			// ExitRun sets the Menu state before broadcasting, so IsInRunSession is false here and
			// achievements not allowed in a run can be reported.
			CheckAchivements();
		}

		#region Debug
		public void DebugResetGame()
		{
			foreach(StatState stat in stats)
			{
				stat.DebugReset();
			}
		}
		#endregion
	}
}
