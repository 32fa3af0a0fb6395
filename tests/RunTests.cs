using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ObroVik.Tests
{
	/// <summary>A run end to end: bouncing and scoring, a combo, and a run lost.</summary>
	public class RunTests
	{
		static int[] Scores(string output)
		{
			return Regex.Matches(output, @"^GameScoreText: (\d+)", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		}

		[Fact]
		public void TheBallBouncesScoresOnTheLinesAndASideHitBreaksThePlatform()
		{
			// Untouched, the first bounce is a centre hit; a short hold leaves the platform so that
			// the second landing is on its right side.
			string output = HostRun.Returning().Play("click PlayButtonClicked", "wait 1.2", "screen",
				"hold 0.45", "wait 1.5", "screen", "wait 3", "screen");

			Assert.Equal(2, Regex.Matches(output, @"Bounce Velocity\(-?\d+\.\d\d, \d+\.\d\d\)").Count);
			Assert.Contains("Normal jump", output);
			int[] scores = Scores(output);
			Assert.Equal(0, scores[0]);
			Assert.True(scores[1] > scores[0], "the score lines give points: " + string.Join(",", scores));
			Assert.Contains("PSDK: LogEventPlayed quit=False bounces=2 perfect%=50 ", output);
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", HostRun.States(output)[2]);
		}

		[Fact]
		public void ThreePerfectBouncesInARowStartACombo()
		{
			// Each hold brings the platform's centre under the ball's landing point.
			string output = HostRun.Returning().Play("click PlayButtonClicked", "wait 1.2", "hold 0.7",
				"wait 2", "hold 0.65", "screen", "wait 1.5", "screen");

			Assert.Contains("ComboText: \n", output.Replace("\r", ""));
			Assert.Matches(@"ComboText: \+[1-9]\d*", output);
			Assert.Contains("DoPlaySpecialBGSFX: combo_start", output);
			Assert.Contains("PSDK: RequestReportAchivement first_combo", output);
			Assert.Contains("state=Play runState=Normal menuState=InRun", HostRun.States(output)[1]);
		}

		[Fact]
		public void AnUntouchedBallFallsToItsDeathAndTheRunEndsInTheMenu()
		{
			string output = HostRun.Returning().Play("click PlayButtonClicked", "wait 3.7", "screen");

			int death = output.IndexOf("Death\n");
			Assert.True(death > 0, output);
			Assert.True(output.IndexOf("LOSE RUN") > death);
			Assert.True(output.IndexOf("OnRunExit") > output.IndexOf("LOSE RUN"));
			Assert.Contains("reviveOffered=False", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", HostRun.States(output)[0]);
		}
	}
}
