/*
 * Calls game code directly inside the shared in-process scene. It checks a debug parameter's
 * string round trip for each type, how statistics keep totals and rows and report achievements
 * when a run ends, and the music volume after combos. The statistics test and the audio test
 * change live scene objects and prefs, which stay for the other tests in the collection.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObroVik.Tests
{
	[Collection("In-process game")]
	public class RuleTests
	{
		readonly InProcessGame game;

		public RuleTests(InProcessGame game) { this.game = game; }

		/// <summary>
		/// Each call makes a new GameObject, so a DebugParam gets separate fields for up to three
		/// underscore-separated parts.
		/// </summary>
		InputField Input() { return new GameObject("Input").AddComponent<InputField>(); }

		[Theory]
		[InlineData(typeof(float), 0f, "1.5")]
		[InlineData(typeof(int), 0, "7")]
		[InlineData(typeof(bool), false, "True")]
		[InlineData(typeof(string), "", "text")]
		[InlineData(typeof(Vector2), null, "1.5_-2")]
		[InlineData(typeof(Vector3), null, "1_2.5_3")]
		[InlineData(typeof(FloatRange), null, "0.5_3")]
		[InlineData(typeof(IntRange), null, "1_4")]
		[InlineData(typeof(double), 0d, "other")]
		public void DebugParamReadsAndWritesItsStringForm(Type type, object initial, string text)
		{
			// With the invariant culture, 1.5 is read and printed with a dot.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			DebugParam param = new DebugParam("param", type, initial);
			param.input = Input();
			param.input2 = Input();
			param.input3 = Input();
			param.toggle = new GameObject("Toggle").AddComponent<Toggle>();

			param.FromString(text);

			// double is not a handled type here, so the test expects the value to stay a string
			// and the text to come back unchanged.
			Assert.Equal(type == typeof(double) ? typeof(string) : type, param.value.GetType());
			Assert.Equal(text, param.ToString());
			string[] parts = text.Split('_');
			// A bool shows on the toggle, and every other type shows its first part in input; for
			// example, 1_2.5_3 puts 1, 2.5 and 3 in input, input2 and input3.
			if (type == typeof(bool)) Assert.True(param.toggle.isOn);
			else Assert.Equal(parts[0], param.input.text);
			if (parts.Length > 1) Assert.Equal(parts[1], param.input2.text);
			if (parts.Length > 2) Assert.Equal(parts[2], param.input3.text);
		}

		[Fact]
		public void StatisticsKeepTheirMaximaAndReportAnAchievementOnceItsConditionHolds()
		{
			TTStatisticsManager stats = UnityEngine.Object.FindObjectOfType<TTStatisticsManager>();
			string inRun = game.Capture(() =>
			{
				// Four bounces, a row reset, then four more give an in-run total of 8 and a best
				// row of 4, and neither achievement is reported during the run.
				TTBehaviour.gameFlow.EnterRun();
				for (int i = 0; i < 4; i++) stats.CountStat("PerfectBounces", 1);
				stats.ReportResetEventInRow("PerfectBounces");
				for (int i = 0; i < 4; i++) stats.CountStat("PerfectBounces", 1);
				stats.CountStat("Runs", 1);
			});
			Assert.Equal(8, stats.GetStatValueInRun("PerfectBounces"));
			Assert.Equal(4, stats.GetStatMaxInRow("PerfectBounces"));
			Assert.DoesNotContain("perfect_5_row", inRun);
			Assert.DoesNotContain("first_run", inRun);

			string log = game.Capture(() =>
			{
				// Two more bounces extend the current row from 4 to 6. ExitRun must then report
				// perfect_5_row and first_run once each and save the best row of 6 and the
				// reported flag as prefs.
				stats.CountStat("PerfectBounces", 1);
				stats.CountStat("PerfectBounces", 1);
				TTBehaviour.gameFlow.ExitRun();
			});

			Assert.Single(Regex.Matches(log, "RequestReportAchivement perfect_5_row"));
			Assert.Single(Regex.Matches(log, "RequestReportAchivement first_run"));
			Assert.Equal(6, stats.GetStatMaxInRow("PerfectBounces"));
			Assert.Equal(6, TTPlayerPrefs.GetInt("Stat_MaxInRow_PerfectBounces"));
			Assert.True(TTPlayerPrefs.GetBool("Achiv_Reported_perfect_5_row"));
		}

		[Fact]
		public void EveryComboFadesTheMusicOutFromItsFullVolume()
		{
			TTAudioManager audio = UnityEngine.Object.FindObjectOfType<TTAudioManager>();
			game.Capture(() =>
			{
				// A combo, 120 frames, combo off and 200 frames, then a new combo: one frame later
				// the volume must still lie between 0.5 and 1, so the fade has restarted from
				// full.
				audio.SetComboOn();
				game.Frames(120);
				audio.SetComboOff();
				game.Frames(200);
				audio.SetComboOn();
				game.Frames(1);
			});
			Assert.InRange(audio.bgAudioSources[0].volume, 0.5f, 1f);
		}
	}
}
