// Stand-in for the publishing SDK (ads, billing, sign-in, leaderboards, analytics): answers at once and logs each call.
using System;
using System.Collections;
using System.Collections.Generic;
using ObroVik;
using UnityEngine;

/// <summary>
/// Ads are always ready and end at once, billing answers unpaid, sign-in succeeds, and analytics
/// only print. Each event starts with an empty handler, so it can be raised with no subscribers.
/// </summary>
public class PSDKWrapper : MonoBehaviour
{
	public static event Action PSDKReadyEvent = delegate { };
	public static event Action OnBillingInit = delegate { };
	public static event Action<bool> PauseGameMusicEvent = delegate { };
	public static event Action<string> BillingPurchaseCompleted = delegate { };
	public static event Action<string> BillingPurchaseFailed = delegate { };
	public static event Action<bool> NotifyOnBillingPurchaseRestored = delegate { };
	public static event Action ReturnFromBackgroundNewSession = delegate { };
	public static event Action ReturnFromBackgroundRestartApp = delegate { };
	public static event Action<bool> onSocialAuthenticate = delegate { };
	public static event Action onSocialSignOut = delegate { };

	public NetworkCheck networkCheck;
	/// <summary>
	/// Coming back after at least this long in the background restarts the app.
	/// </summary>
	public float restartThresholdSeconds = 300f;
	/// <summary>
	/// Items counted as bought; only tests add to it.
	/// </summary>
	public List<string> purchasedItems = new List<string>();

	bool isSocialConnected;
	float pausedAt = -1f;

	public static void NativeLog(string message)
	{
		Debug.Log("PSDK: " + message);
	}

	public void InitializePSDKCore()
	{
		NativeLog("InitializePSDKCore");
		StartCoroutine(ReadyNextFrame());
	}

	IEnumerator ReadyNextFrame()
	{
		yield return null;
		NativeLog("PSDK ready");
		PSDKReadyEvent();
		OnBillingInit();
	}

	public void TellPsdkAppIsReady(NetworkCheck check)
	{
		networkCheck = check;
		NativeLog("TellPsdkAppIsReady");
	}

	void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			pausedAt = Time.realtimeSinceStartup;
			return;
		}
		if (pausedAt < 0)
		{
			return;
		}

		float away = Time.realtimeSinceStartup - pausedAt;
		pausedAt = -1f;
		NativeLog("Return from background after " + away.ToString("F0") + " s");
		if (away >= restartThresholdSeconds)
		{
			ReturnFromBackgroundRestartApp();
		}
		else
		{
			ReturnFromBackgroundNewSession();
		}
	}

	#region Ads

	public bool IsRVReady()
	{
		return true;
	}

	public bool IsMoreAppsReady()
	{
		return true;
	}

	public PSDKPromise ShowRV()
	{
		return ShowAd("ShowRV");
	}

	public PSDKPromise ShowInterstitialPreLevel()
	{
		return ShowAd("ShowInterstitialPreLevel");
	}

	public PSDKPromise ShowInterstitialFail()
	{
		return ShowAd("ShowInterstitialFail");
	}

	public PSDKPromise RequestMoreApps()
	{
		return ShowAd("RequestMoreApps");
	}

	/// <summary>
	/// The game music pauses while the ad shows; the ad ends at once, completed.
	/// </summary>
	PSDKPromise ShowAd(string name)
	{
		NativeLog(name);
		PSDKPromise promise = new PSDKPromise();
		PauseGameMusicEvent(true);
		PauseGameMusicEvent(false);
		promise.Resolve(true);
		return promise;
	}

	public void HideBanner()
	{
		NativeLog("HideBanner");
	}

	public void ShowBanner()
	{
		NativeLog("ShowBanner");
	}

	#endregion

	#region Billing

	public bool IsPurchased(string itemId)
	{
		return purchasedItems.Contains(itemId);
	}

	public void PurchaseItem(string itemId)
	{
		NativeLog("PurchaseItem " + itemId + " failed");
		BillingPurchaseFailed(itemId);
	}

	public bool IsRetoreInProgress()
	{
		return false;
	}

	public void RequestRestorePurchases()
	{
		NativeLog("RequestRestorePurchases failed");
		NotifyOnBillingPurchaseRestored(false);
	}

	public void ClearTransactions()
	{
		NativeLog("ClearTransactions");
		purchasedItems.Clear();
	}

	#endregion

	#region Social

	public void RequestSocialConnect()
	{
		NativeLog("RequestSocialConnect");
		isSocialConnected = true;
		onSocialAuthenticate(true);
	}

	public void RequestSocialDisconnect()
	{
		NativeLog("RequestSocialDisconnect");
		isSocialConnected = false;
		onSocialSignOut();
	}

	public bool ShouldShowSocialConnectButton()
	{
		return !isSocialConnected;
	}

	public bool ShouldShowSocialDisconnectButton()
	{
		return isSocialConnected;
	}

	public void RequestOpenLeaderboard()
	{
		NativeLog("RequestOpenLeaderboard");
	}

	public void RequestOpenAchivements()
	{
		NativeLog("RequestOpenAchivements");
	}

	public void RequestUpdateLeaderboard(int score)
	{
		NativeLog("RequestUpdateLeaderboard " + score);
	}

	public bool RequestReportAchivement(string achivId)
	{
		NativeLog("RequestReportAchivement " + achivId);
		return true;
	}

	public void RequestRateUs()
	{
		NativeLog("RequestRateUs");
	}

	#endregion

	#region Analytics

	public void LogMainScreen()
	{
		NativeLog("LogMainScreen");
	}

	public void LogTapToPlay()
	{
		NativeLog("LogTapToPlay");
	}

	public void LogEventRun()
	{
		NativeLog("LogEventRun");
	}

	public void LogRunPaused()
	{
		NativeLog("LogRunPaused");
	}

	public void LogRunResumed()
	{
		NativeLog("LogRunResumed");
	}

	public void LogEventPlayed(bool isQuit, int bounces, int percentPerfect, int score, bool isNewRecordScore, int maxScoreLineIndex, bool isNewRecordScoreLine, bool reviveOffered, bool reviveUsed)
	{
		NativeLog("LogEventPlayed quit=" + isQuit + " bounces=" + bounces + " perfect%=" + percentPerfect + " score=" + score + " newRecord=" + isNewRecordScore + " maxLine=" + maxScoreLineIndex + " newRecordLine=" + isNewRecordScoreLine + " reviveOffered=" + reviveOffered + " reviveUsed=" + reviveUsed);
	}

	public void LogDDNAMissionStarted(bool isContinue, int bestScore)
	{
		NativeLog("LogDDNAMissionStarted continue=" + isContinue + " best=" + bestScore);
	}

	public void LogDDNAMissionFailed(bool revived, int maxScoreLineIndex, int percentPerfect, int score)
	{
		NativeLog("LogDDNAMissionFailed revived=" + revived + " maxLine=" + maxScoreLineIndex + " perfect%=" + percentPerfect + " score=" + score);
	}

	public void LogDDNAMissionAbandoned(bool revived, int maxScoreLineIndex, int percentPerfect, int score)
	{
		NativeLog("LogDDNAMissionAbandoned revived=" + revived + " maxLine=" + maxScoreLineIndex + " perfect%=" + percentPerfect + " score=" + score);
	}

	public void LogDDNATutorialStep(int step, string stepName)
	{
		NativeLog("LogDDNATutorialStep " + step + " " + stepName);
	}

	public void LogEventAdShow()
	{
		NativeLog("LogEventAdShow");
	}

	public void LogEventRV(string placement)
	{
		NativeLog("LogEventRV " + placement);
	}

	public void LogEventRVImpression(string placement)
	{
		NativeLog("LogEventRVImpression " + placement);
	}

	public void LogEventRVComplete(string placement)
	{
		NativeLog("LogEventRVComplete " + placement);
	}

	public void LogEventMuteMusic()
	{
		NativeLog("LogEventMuteMusic");
	}

	public void LogEventMuteSound()
	{
		NativeLog("LogEventMuteSound");
	}

	public void LogEventMuteVibration()
	{
		NativeLog("LogEventMuteVibration");
	}

	public void LogNoAdsButtonClicked()
	{
		NativeLog("LogNoAdsButtonClicked");
	}

	#endregion
}
