/*
 * Scripts play through a host and read its log to check the tutorial: a first run logs all six
 * steps in order and a second Play on the same host logs none, while a replay from How To Play
 * survives pause and resume and logs its start only once.
 */
using System.Linq;
using Xunit;

namespace ObroVik.Tests
{
	public class TutorialTests
	{
		[Fact]
		public void FirstRunPlaysTheTutorialToTheEndAndANewStartSkipsIt()
		{
			// Kept in a variable so that the second Play below runs on the same host after the
			// tutorial completes.
			HostRun host = new HostRun();
			// Each hold lasts until the platform is under the landing point (holding on is ignored
			// there); the catch prompt comes after the third landing.
			string output = host.Play("click PlayButtonClicked", "wait 2", "hold 2", "wait 1.5", "hold 2", "wait 3.5",
				"click CatchTheBallBlockerClicked", "wait 0.6", "screen");

			// Starting at -1 makes the first search begin at 0; each step must then appear after
			// the previous one, which checks order as well as presence.
			int at = -1;
			foreach (string step in new[] { "1 Start", "2 Hold1", "3 Release1", "4 Hold2", "5 Release2", "6 Complete" })
			{
				int next = output.IndexOf("PSDK: LogDDNATutorialStep " + step, at + 1);
				Assert.True(next > at, "tutorial step " + step + " missing or out of order");
				at = next;
			}
			Assert.Contains("state=Play runState=Normal menuState=InRun tutorial=Complete", HostRun.States(output).Single());

			string again = host.Play("click PlayButtonClicked", "screen");
			Assert.DoesNotContain("LogDDNATutorialStep", again);
			Assert.Contains("state=Play runState=Normal", HostRun.States(again).Single());
		}

		[Fact]
		public void HowToPlayReplaysTheTutorialOnce()
		{
			string output = HostRun.Returning().Play("click HowToPlayButtonClicked", "screen",
				"click ReplayTutorialButtonClicked", "wait 0.3", "screen",
				"click PauseButtonClicked", "click ResumeButtonClicked", "wait 0.4", "screen",
				"click PauseButtonClicked", "click ExitFromPauseButtonClicked", "wait 0.4",
				"click PlayButtonClicked", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("menuState=HowToPlay", states[0]);
			Assert.Contains("state=Play runState=Tutorial", states[1]);
			Assert.Contains("state=Play runState=Tutorial", states[2]);
			// Exactly one start line, even after pausing, exiting and starting a new run.
			Assert.Single(output.Split('\n'), l => l.StartsWith("PSDK: LogDDNATutorialStep 1 Start"));
			Assert.Contains("state=Play runState=Normal", states[3]);
		}
	}
}
