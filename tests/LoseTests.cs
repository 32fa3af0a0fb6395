/*
 * Plays complete runs that are lost, each in a fresh host process, and checks the state lines and
 * text lines they print. A run starts with PlayButtonClicked and is left for 3.7 seconds, which
 * these tests treat as long enough for the ball to be lost. Scores are read from the state lines
 * with Score and compared within a run or between runs. Tests about the best score and
 * achievements call Play twice on one HostRun, so the second process reads the prefs the first one
 * saved.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ObroVik.Tests
{
	/// <summary>Losing a run: the revive offer and its three ends, the best score and achievements.</summary>
	public class LoseTests
	{
		/// <summary>A returning player past the grace bounces, so a lost run with points offers a revive.</summary>
		static HostRun PastGrace(params string[] more)
		{
			// Prefs passed by the caller are written after these two lines.
			string[] prefs = { "TutorialCompleted\tint\t1", "Stat_Total_BouncesAfterTutorial\tint\t2" };
			return new HostRun(prefs.Concat(more).ToArray());
		}

		static int Score(string screenLine)
		{
			// This needs a line containing score= followed by digits; without them int.Parse gets
			// an empty string and throws, which fails the test.
			return int.Parse(Regex.Match(screenLine, @"score=(\d+)").Groups[1].Value);
		}

		[Fact]
		public void WatchingTheVideoContinuesTheSameRunWithItsScore()
		{
			string output = PastGrace().Play("click PlayButtonClicked", "wait 3.7", "screen",
				"click WatchRVForContinueButtonClicked", "wait 1", "screen", "click TapAfterRVHudClicked", "wait 2", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("state=LoseDialog runState=Paused menuState=ReviveCount", states[0]);
			// The revive screen must show a score of at least 1, and the \n ends the match at the
			// end of the line.
			Assert.Matches(@"ReviveScoreText: [1-9]\d*\n", output);
			Assert.Contains("PSDK: ShowRV", output);
			Assert.Contains("menuState=WaitForTapAfterRV", states[1]);
			Assert.Contains("state=Play runState=Normal menuState=InRun", states[2]);
			// The ball comes down again and bounces on through the score lines.
			Assert.Contains("Bounce Velocity", output.Substring(output.IndexOf("> click TapAfterRVHudClicked")));
			// The revived run keeps its score and adds to it, so the last state line must show a
			// higher score than the one at the revive screen.
			Assert.True(Score(states[2]) > Score(states[0]), states[0] + " / " + states[2]);
		}

		[Fact]
		public void WatchingWithoutAConnectionEndsTheRunBehindTheNotice()
		{
			// The network is switched off before the watch click, so the video is never shown.
			string output = PastGrace().Play("click PlayButtonClicked", "wait 3.7", "network off",
				"click WatchRVForContinueButtonClicked", "wait 0.5", "screen", "click NoInternetOkButtonClicked", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("state=Menu runState=InMenu menuState=NoInternet", states[0]);
			Assert.Contains("menuState=GameOver", states[1]);
			Assert.DoesNotContain("PSDK: ShowRV", output);
		}

		[Fact]
		public void SkippingTheReviveEndsTheRunInTheMenu()
		{
			string output = PastGrace().Play("click PlayButtonClicked", "wait 3.7", "screen",
				"click SkipReviveClicked", "wait 0.5", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("menuState=ReviveCount", states[0]);
			Assert.Contains("reviveOffered=True reviveUsed=False", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", states[1]);
			// Skipping goes straight to the main menu, so the game-over HUD is never turned on.
			Assert.DoesNotContain("gameoverHud.SetActive(true)", output);
		}

		[Fact]
		public void AnExpiredCountdownShowsTheGameOverScreenAndClosingItTheMenu()
		{
			// An earlier best of 100 that this run does not beat: the screen shows it as BEST.
			string output = PastGrace("ScoreRecord\tint\t100", "Stat_MaxInRun_Score\tint\t100").Play(
				"click PlayButtonClicked", "wait 3.7", "screen", "wait 5.2", "screen",
				"click CloseGameoverHudButtonClicked", "wait 0.5", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("menuState=ReviveCount", states[0]);
			Assert.Contains("ReviveCountText: 5", output);
			Assert.Contains("menuState=GameOver", states[1]);
			// The \n makes the match exact: a score of 12 on the state line cannot match a shown
			// 123.
			Assert.Contains("GameoverScoreText: " + Score(states[1]) + "\n", output);
			Assert.Contains("GameoverBestScoreText: BEST: 100", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", states[2]);
		}

		[Fact]
		public void ANewBestScoreIsShownAsTheBestAfterARestart()
		{
			HostRun host = HostRun.Returning();
			// The first process shows best 0, then must print newRecord=True with the run's score;
			// the second reads the same prefs and must show that score as best.
			string first = host.Play("screen", "click PlayButtonClicked", "wait 3.7");
			string second = host.Play("screen");

			Assert.Contains("BestScoreText: 0", first);
			string best = Regex.Match(first, @"score=(\d+) newRecord=True").Groups[1].Value;
			Assert.NotEqual("", best);
			Assert.Contains("BestScoreText: " + best + "\n", second);
		}

		[Fact]
		public void AnAchievementIsReportedOnceAndNotAgainInALaterRun()
		{
			HostRun host = HostRun.Returning();
			string first = host.Play("click PlayButtonClicked", "wait 3.7");
			string second = host.Play("click PlayButtonClicked", "wait 3.7");

			// The achievement must be reported exactly once in the first run, and the second run
			// must score without reporting it again.
			Assert.Single(Regex.Matches(first, "RequestReportAchivement first_points"));
			Assert.Matches(@"LogEventPlayed .* score=[1-9]", second);
			Assert.DoesNotContain("RequestReportAchivement first_points", second);
		}
	}
}
