/*
 * Drives the debug panel in the host process. Edited parameters must change the next run and must
 * still apply after the process restarts, and the ResetGame action must clear the best score while
 * the music setting stays. Each test keeps one HostRun, so its second Play starts a new process
 * that reads the PlayerPrefs file the first one wrote.
 */
using Xunit;

namespace ObroVik.Tests
{
	public class DebugPanelTests
	{
		[Fact]
		public void EditedParamsApplyToTheNextRunAndAgainAfterARestart()
		{
			HostRun host = HostRun.Returning();
			string output = host.Play("click DebugButtonClicked", "screen",
				"click SetParam gameSpeed 1.5", "click SetParam xVelocityRange 0_1", "toggle DebugTriggerObject on",
				"click DebugButtonClicked", "screen",
				"click PlayButtonClicked", "screen", "wait 0.8");

			// States holds one line for each screen command, in order: panel open, panel closed,
			// then the started run, where gameSpeed 1.5 shows as timeScale=1.5.
			string[] states = HostRun.States(output);
			Assert.Contains("menuState=Debug", states[0]);
			Assert.Contains("menuState=Main", states[1]);
			Assert.Contains("state=Play runState=Normal menuState=InRun tutorial=Inactive timeScale=1.5", states[2]);
			Assert.Contains("BallVerticalStateText:", output);
			// A centre hit takes the middle of xVelocityRange as its x speed.
			Assert.Contains("Bounce Velocity(0.50,", output);

			// After a restart: the saved values again, then the speed drop-down.
			output = host.Play("click PlayButtonClicked", "screen", "wait 0.8",
				"click PauseButtonClicked", "click ExitFromPauseButtonClicked", "wait 0.4",
				"click DebugButtonClicked", "click ValueChanged 2", "click DebugButtonClicked",
				"click PlayButtonClicked", "screen");

			// In the second process, states[0] is the first run after the restart and states[1] is
			// the run after the drop-down change.
			states = HostRun.States(output);
			Assert.Contains("timeScale=1.5", states[0]);
			Assert.Contains("Bounce Velocity(0.50,", output);
			// The test expects picking drop-down index 2 to set timeScale to 1.2.
			Assert.Contains("timeScale=1.2", states[1]);
		}

		[Fact]
		public void ResetGameZeroesTheBestScoreAndKeepsTheSoundSettings()
		{
			HostRun host = new HostRun("TutorialCompleted\tint\t1", "Stat_MaxInRun_Score\tint\t57", "MusicOn\tint\t0");
			string output = host.Play("click DebugButtonClicked", "click DebugActionButtonClicked ResetGame",
				"click DebugButtonClicked", "screen");
			Assert.Contains("menuState=Main", HostRun.States(output)[0]);

			// The best score is checked only after a later run starts, so the reset must already
			// hold when that run begins, while MusicOn keeps its earlier 0 in the prefs file.
			output = host.Play("click PlayButtonClicked", "screen");
			Assert.Contains("BestScoreText: 0", output);
			Assert.Equal("0", host.Pref("MusicOn"));
		}
	}
}
