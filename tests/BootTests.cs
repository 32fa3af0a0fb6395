/*
 * Boots the host once with a saved best score of 42 and, from its printed output alone, expects
 * loading to finish in the main menu showing that score, with no exception printed.
 */
using Xunit;

namespace ObroVik.Tests
{
	public class BootTests
	{
		[Fact]
		public void StartsIntoTheMainMenuShowingTheBestScore()
		{
			string output = new HostRun("Stat_MaxInRun_Score\tint\t42").Play("screen");

			Assert.Contains("TTHudManager PrepareSceneAfterDataLoad", output);
			Assert.Contains("Set safe area anchorMax: x=1.00 y=1.00", output);
			Assert.Contains("PSDKWrapper_PSDKReadyEvent psdkReadyFirstTime=True", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", output);
			Assert.Contains("BestScoreText: 42", output);
			Assert.DoesNotContain("Exception", output);
		}
	}
}
