/*
 * Drives the host's menus with scripted clicks, back presses, spells in the background and network
 * switches, and checks the state line that each screen command prints along with the SDK lines and
 * log lines. Each test starts as a returning player, so no tutorial is involved. The settings and
 * store tests also read the prefs file afterwards to check what was saved; the settings test plays
 * twice so that a second process starts from those prefs.
 */
using Xunit;

namespace ObroVik.Tests
{
	public class MenuTests
	{
		[Fact]
		public void PauseResumesAfterItsCloseAnimationAndExitsToTheMenu()
		{
			// The screen right after Resume must still show Pause, and only after wait 0.4 has let
			// the close animation finish does play go on.
			string output = HostRun.Returning().Play("click PlayButtonClicked", "wait 0.3",
				"click PauseButtonClicked", "screen",
				"click ResumeButtonClicked", "screen", "wait 0.4", "screen",
				"click PauseButtonClicked", "click ExitFromPauseButtonClicked", "wait 0.4", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("state=Pause runState=Paused", states[0]);
			Assert.Contains("state=Pause runState=Paused", states[1]);
			Assert.Contains("state=Play runState=Normal", states[2]);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", states[3]);
			Assert.Contains("PSDK: LogRunResumed", output);
			Assert.Contains("PSDK: LogDDNAMissionAbandoned", output);
		}

		[Fact]
		public void BackgroundPausesTheRunAndALongAbsenceRestartsIntoTheMenu()
		{
			// The test expects a 2-second absence only to pause the run, and a 400-second absence
			// to restart into the menu.
			string output = HostRun.Returning().Play("click PlayButtonClicked", "wait 0.3",
				"background 2", "screen", "click ResumeButtonClicked", "wait 0.4",
				"background 400", "wait 0.1", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("HandleReturnFromBackgroundNewSession", output);
			Assert.Contains("state=Pause runState=Paused", states[0]);
			Assert.Contains("HandleReturnFromBackgroundRestartApp", output);
			Assert.Contains("state=Menu runState=InMenu menuState=Main", states[1]);
		}

		[Fact]
		public void SettingsTogglesAreKeptAcrossARestart()
		{
			HostRun host = HostRun.Returning();
			string output = host.Play("click OpenSettingsButtonClicked", "screen",
				"click MusicToggleChanged false", "click SoundToggleChanged false", "click VibrateToggleChanged false",
				"click CloseSettingsButtonClicked", "wait 0.2", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("menuState=MenuSettings", states[0]);
			Assert.Contains("menuState=Main", states[1]);
			Assert.Contains("Music turned off", output);
			Assert.Contains("Sound turned off", output);
			Assert.Contains("Vibrate turned off", output);

			// A second process turns music back on, and the other two settings must still read 0
			// from what the first process saved.
			output = host.Play("click OpenSettingsButtonClicked", "click MusicToggleChanged true", "click CloseSettingsButtonClicked");
			Assert.Contains("Music turned on", output);
			Assert.Equal("1", host.Pref("MusicOn"));
			Assert.Equal("0", host.Pref("SfxOn"));
			Assert.Equal("0", host.Pref("VibratesOn"));
		}

		[Fact]
		public void BackButtonStepsBackInEachStateAndQuitsFromTheMainMenu()
		{
			string output = HostRun.Returning().Play(
				"click OpenSettingsButtonClicked", "back", "wait 0.2", "screen",
				"click HowToPlayButtonClicked", "back", "screen",
				"click DebugButtonClicked", "back", "screen",
				"network off", "click LeaderboardButtonClicked", "back", "screen", "network on",
				"click PlayButtonClicked", "wait 0.2", "back", "screen",
				"back", "wait 0.4", "screen",
				"click PauseButtonClicked", "click ExitFromPauseButtonClicked", "wait 0.4",
				"back", "screen");

			string[] states = HostRun.States(output);
			// Back from settings, how-to-play, debug and the no-internet notice each returns to
			// Main (states 0 to 3). Back in play pauses (4), and back again resumes (5). Back in
			// the main menu quits, so the last screen command prints nothing.
			Assert.Equal(6, states.Length);
			for (int i = 0; i < 4; i++)
				Assert.Contains("state=Menu runState=InMenu menuState=Main", states[i]);
			Assert.Contains("state=Pause runState=Paused", states[4]);
			Assert.Contains("state=Play runState=Normal", states[5]);
			// The back press on the no-internet notice must reach the SDK with that state.
			Assert.Contains("PSDK: Android back button state=Menu menuState=NoInternet", output);
			Assert.Contains("Application.Quit", output);
		}

		[Fact]
		public void NoInternetNoticeReturnsToTheEarlierState()
		{
			string output = HostRun.Returning().Play("click OpenSettingsButtonClicked", "network off",
				"click SocialConnectButtonClicked", "screen", "click NoInternetOkButtonClicked", "screen");

			string[] states = HostRun.States(output);
			Assert.Contains("menuState=NoInternet", states[0]);
			Assert.Contains("menuState=MenuSettings", states[1]);
			// With the network off, the connect request never reaches the SDK.
			Assert.DoesNotContain("PSDK: RequestSocialConnect", output);
		}

		[Fact]
		public void StoreAnswersUnpaid()
		{
			HostRun host = HostRun.Returning();
			// The store is expected to fail both the purchase and the restore.
			string output = host.Play("click PurchaseButtonClicked noads",
				"click RestoreButtonClicked", "screen", "click CloseRestorePurchaseHudClicked", "screen");

			Assert.Contains("PSDK: LogNoAdsButtonClicked", output);
			Assert.Contains("PSDK: PurchaseItem noads failed", output);
			string[] states = HostRun.States(output);
			Assert.Contains("menuState=RestoreHud", states[0]);
			Assert.Contains("RestorePurchaseText: Restore failed", output);
			Assert.Contains("menuState=Main", states[1]);
			// A failed restore leaves PurchasesRestored at 0.
			Assert.Equal("0", host.Pref("PurchasesRestored"));
		}

		[Fact]
		public void SocialButtonsAndLinksReachTheSdkAndTheBrowser()
		{
			string output = HostRun.Returning().Play(
				"click OpenSettingsButtonClicked", "click SocialConnectButtonClicked", "click SocialDisconnectButtonClicked",
				"click CloseSettingsButtonClicked", "wait 0.2",
				"click LeaderboardButtonClicked", "click AchivementsButtonClicked", "click RateUsButtonClicked",
				"click MoreAppsClicked", "screen",
				"click TermsOfUseButtonClicked", "click PrivacyPolicyButtonClicked");

			// Each of these calls must appear as a PSDK line, including the end of MoreApps, after
			// which the screen must be back at Main.
			foreach (string call in new[] { "RequestSocialConnect", "RequestSocialDisconnect", "RequestOpenLeaderboard",
				"RequestOpenAchivements", "RequestRateUs", "RequestMoreApps", "MoreAppsEnded" })
				Assert.Contains("PSDK: " + call, output);
			Assert.Contains("menuState=Main", HostRun.States(output)[0]);
			// The two link buttons must open their pages through OpenURL.
			Assert.Contains("OpenURL: https://tabtale.com/terms_of_use_none_multiview.html", output);
			Assert.Contains("OpenURL: https://tabtale.com/privacy_policy_none_multiview.html", output);
		}
	}
}
