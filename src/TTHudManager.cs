/*
 * Drives the game's on-screen interface. It swaps the menu, in-run, pause, revive-offer,
 * game-over, settings and overlay screens in response to three sources: run lifecycle hooks
 * inherited from TTBehaviour, UI button handlers, and static events from the input listener, the
 * PSDK wrapper and score updates. Most handlers first check gameFlow.menuState and then set it, so
 * repeated taps are ignored while a transition is running; many also fire a close animation and
 * use Invoke for the real change a fraction of a second later. A lost run passes through
 * OnRunLose, a fail interstitial and OnRunLoseAfterInterstitial, which offers a revive, shows a
 * run-end interstitial or exits, and then OnRunExit picks the main menu or the game-over screen.
 * Ads, rewarded videos, purchases and social features go through psdk with callbacks attached via
 * Then or Done.
 */
using System;
using System.Collections;
using ObroVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ObroVik {

    /// <summary>
    /// Overrides TTBehaviour's run hooks (OnRunEnter, OnRunStart, OnRunExit, OnRunLose and others)
    /// and uses gameFlow, dataHolder, statisticsManager and audioManager, none of which it declares
    /// itself.
    /// </summary>
    public class TTHudManager : TTBehaviour {

        /// <summary>
        /// Records why the last rewarded video was requested, so OnRVSuccess and OnRVFail act only
        /// for a revive. It starts as Undefined and is set to ContinueGame in
        /// WatchRVForContinueDelayed; nothing here sets it back.
        /// </summary>
        private enum RVReason {
            Undefined,
            ContinueGame
        }

        [Header("Game Elements")]
        public PerformanceLevelController performanceLevelController;
        public InputListener inputListener;

        public NetworkCheck networkCheck;
        /// <summary>
        /// Assigned in Awake from the singleton instance, so every method that calls psdk depends
        /// on Awake having run first.
        /// </summary>
        private PSDKWrapper psdk;

        [Header("Main Huds")]
        public RectTransform mainScreen;
        public RectTransform gameScreen;
        public GameObject menuHud;
        public GameObject gameHud;
        public GameObject gameoverHud;
        public GameObject settingsHud;
        public GameObject pauseHud;
        public GameObject reviveHud;
        public GameObject debugDialog;
        public GameObject noInternetHud;
        public GameObject blackFaderForRunStart;
        public GameObject splashResetHud;
        public GameObject appStartBlackPanel;
        public GameObject restorePurchaseHud;
        public GameObject tapAfterRVHud;
        public GameObject howToPlayHud;
        /// <summary>
        /// Started when a revive is offered in OnRunLoseAfterInterstitial and stopped by the
        /// restart coroutine; ReviveCountExpired reacts to its running out.
        /// </summary>
        public ReviveCountdownProgressBar reviveCounter;
        public Logo logo;

        [Header("Buttons")] 
        public GameObject socialConnectButton;
        public GameObject socialDisconnectButton;
        public GameObject musicIsOnButton;
        public GameObject musicIsOffButton;
        public GameObject soundIsOnButton;
        public GameObject soundIsOffButton;
        public GameObject vibrateIsOnButton;
        public GameObject vibrateIsOffButton;
        public GameObject pauseButton;
        public GameObject noAdsButton;
        public GameObject restorePurcahseButton;
        public GameObject debugButton;
        public GameObject howToPlayButton;

        [Header("Texts")] 
        public Text buildVersionText;
        public Text gameScoreText;
        public Text gameBestScoreText;
        public Text reviveScoreText;
        public Text reviveBestScoreText;
        public Text gameoverScoreText;
        public Text gameoverBestScoreText;
        public Text restorePurchaseText;
        public GameObject levelLoadingText;
        public GameObject reviveNewHighscoreGO;
        public GameObject reviveBestScoreGO;
        public GameObject gameoverNewHighscoreGO;
        public GameObject gameoverBestScoreGO;
        public Color scoreColor;
        public Color bestScoreColor;
        public GameObject gameBestScoreIcon;

        [Header("Animators")]
        public Animator settingsAnimator;
        public Animator pauseAnimator;
        public Animator reviveAnimator;
        public Animator gameoverAnimator;
        public Animator menuParticlesAnimator;

        public AnimationCurve someLieCurve;
        /// <summary>
        /// Both events start with an empty handler, so invoking them with no subscribers does not
        /// throw a NullReferenceException.
        /// </summary>
        public static event Action OnSettingsOpened = () => { };

        public static event Action OnSettingsClosed = () => { };
        
        /// <summary>
        /// Set when the run ends by the player's choice: exiting from pause, skipping the revive,
        /// or letting the revive countdown expire. OnRunExit reads it to report the run as quit and
        /// to go straight to the main menu instead of the game-over screen. OnRunStart clears it,
        /// and so does OnRunExit's menu branch.
        /// </summary>
        private bool exitFromPause;
        private bool startRunAfterInterstitial;
        /// <summary>
        /// Cleared in OnRunEnter and set when the revive offer appears. OpenGameoverHud uses it to
        /// fire the "Idle" trigger instead of "Open".
        /// </summary>
        private bool reviveHudWasDisplayed;
        /// <summary>
        /// Best score, loaded from the "ScoreRecord" pref in PrepareSceneAfterDataLoad.
        /// OnScoreUpdate compares the live score against it, and OnRunExit raises and saves it.
        /// </summary>
        private int scoreRecord;
        /// <summary>
        /// Set by OnScoreUpdate once the live score passes scoreRecord. It picks the highlight
        /// colour and the new-highscore badge on the revive and game-over screens.
        /// </summary>
        private bool recordReachedInRun = false;
        /// <summary>
        /// Makes PSDKWrapper_PSDKReadyEvent act on its first call only.
        /// </summary>
        bool psdkReadyFirstTime = true;
        /// <summary>
        /// True during the 0.3 s pause close animation, so extra resume taps cannot queue more
        /// DelayedResume calls.
        /// </summary>
        bool isClosePauseAnimationActive;
        /// <summary>
        /// Set only by ReviveCountExpired. It makes OnRunExit open the game-over screen, makes
        /// closing that screen show the run-end interstitial, and makes the interstitial's callback
        /// return to the menu instead of calling ExitRun again. That callback clears it.
        /// </summary>
        bool interstitialNeededAfterReviveExpired = false;
        /// <summary>
        /// Set by the restart event handler and consumed by Update, so the restart work runs from
        /// Update instead of inside the event callback.
        /// </summary>
        bool pendingHandleReturnFromBackgroundRestartApp;
        RVReason rvReason = RVReason.Undefined;
        /// <summary>
        /// Tracks whether settings is open; the pause path needs it because opening settings from
        /// pause leaves menuState unchanged.
        /// </summary>
        bool settingHudIsOpen = false;

        /// <summary>
        /// Snapshot of menuState taken by PlayerTouchScreen at every touch.
        /// </summary>
        TTGameFlow.MenuState menuStateAtTouchStart = TTGameFlow.MenuState.Main;
        
        /// <summary>
        /// Called once from Awake. All these events are static, so the handlers are attached before
        /// Start subscribes the billing and social events.
        /// </summary>
        private void SetInputs()
        {
            InputListener.TouchScreen += PlayerTouchScreen;
            InputListener.EscapePressed += OnEscapePressed;
            PSDKWrapper.ReturnFromBackgroundNewSession += HandleReturnFromBackgroundNewSession;
            PSDKWrapper.ReturnFromBackgroundRestartApp += HandleReturnFromBackgroundRestartApp;
            PSDKWrapper.PSDKReadyEvent += PSDKWrapper_PSDKReadyEvent;
            TTBehaviour.OnScoreUpdated += OnScoreUpdate;
        }

        public override void Awake()
        {
            // Shows a black cover before anything else; PrepareSceneAfterDataLoad, called from
            // Start, hides it once the HUD is laid out.
            appStartBlackPanel.SetActive(true);
            base.Awake();
            SetInputs();
            Application.targetFrameRate = 60;
            // Sets the game clock to normal speed at startup.
            Time.timeScale = 1f;
            psdk = Singleton<PSDKWrapper>.Instance;
            bool dontInitPSDKForInHouse = true;
            if (dontInitPSDKForInHouse)
            {
                psdk.InitializePSDKCore();
            }
            // Loads saved data before Start reads dataHolder.psdkData and
            // PrepareSceneAfterDataLoad reads the stats.
            dataHolder.LoadData("1.0");
            
            ApplySafeArea();
        }
        /// <summary>
        /// Converts Screen.safeArea from pixels to 0..1 anchors. Example: on a 1125x2436 screen
        /// with a safe area at y=102 and height 2202, anchorMin.y = 102/2436 ≈ 0.04 and anchorMax.y
        /// = 2304/2436 ≈ 0.95, while x stays 0..1.
        /// </summary>
        private void ApplySafeArea() {
                Rect safeArea = Screen.safeArea;

                Vector2 newAnchorMin = safeArea.position;
                Vector2 newAnchorMax = safeArea.position + safeArea.size;

                newAnchorMin.x /= Screen.width;
                newAnchorMin.y /= Screen.height;
                newAnchorMax.x /= Screen.width;
                newAnchorMax.y /= Screen.height;

                // Clamps the anchors into 0..1 in case the reported safe area reaches past the
                // screen edges.
                if (newAnchorMin.x <= 0) {
                        newAnchorMin.x = 0;
                }
                if (newAnchorMin.y <= 0) {
                        newAnchorMin.y = 0;
                }
                if (newAnchorMax.x >= 1) {
                        newAnchorMax.x = 1;
                }
                if (newAnchorMax.y >= 1) {
                        newAnchorMax.y = 1;
                }

                // Gives both root panels the same anchors, so the menu and in-game UI share the
                // inset region.
                mainScreen.anchorMin = newAnchorMin;
                mainScreen.anchorMax = newAnchorMax;
                gameScreen.anchorMin = newAnchorMin;
                gameScreen.anchorMax = newAnchorMax;

                Debug.Log("Set safe area anchorMin: x=" + newAnchorMin.x.ToString("F2") + " y=" + newAnchorMin.y.ToString("F2"));
                Debug.Log("Set safe area anchorMax: x=" + newAnchorMax.x.ToString("F2") + " y=" + newAnchorMax.y.ToString("F2"));
        }


        // Use this for initialization
        public void Start () {
            // Google Play social callbacks are subscribed only when psdkData reports IsGP;
            // otherwise the connect and disconnect buttons are updated only by the click handlers
            // and settings.
            if (dataHolder.psdkData.IsGP)
            {
                PSDKWrapper.onSocialAuthenticate += OnSocialAuthenticate;
                PSDKWrapper.onSocialSignOut += OnSocialSignout;
            }
            
            // Needs the data loaded in Awake, because it reads stats and prefs to fill the menu.
            PrepareSceneAfterDataLoad();
            audioManager.StartBGMusic();
            
            PSDKWrapper.BillingPurchaseCompleted += BillingPurchaseCompleted;
            PSDKWrapper.BillingPurchaseFailed += BillingPurchaseFailed;
            PSDKWrapper.NotifyOnBillingPurchaseRestored += BillingPurchaseRestored;
            PSDKWrapper.OnBillingInit += OnBillingInit;

            // Gives the wrapper the same NetworkCheck instance that CheckConnection uses.
            psdk.networkCheck = networkCheck;
        }

        private void Update()
        {
            // Polled every frame. DelayedHandleReturnFromBackgroundRestartApp clears the flag
            // before starting the coroutine, so one request causes one restart.
            if (pendingHandleReturnFromBackgroundRestartApp)
            {
                DelayedHandleReturnFromBackgroundRestartApp();
            }
        }

        /// <summary>
        /// Resets the whole HUD to the main-menu layout: the menu is shown and every other screen,
        /// the pause button and the fader are hidden. Called from Start and again by the restart
        /// coroutine, so it must tolerate being run mid-game.
        /// </summary>
        public void PrepareSceneAfterDataLoad()
        {
            PSDKWrapper.NativeLog("TTHudManager PrepareSceneAfterDataLoad");
            appStartBlackPanel.SetActive(false);
           
            Debug.Log("menuHud.SetActive(true)");
            menuHud.SetActive(true);
            // At startup menuState is not GameOver, so this hides the game-over screen at once
            // instead of starting its close animation.
            CloseGameoverHud();
            gameHud.SetActive(false);
            settingsHud.SetActive(false);
            reviveHud.SetActive(false);
            pauseHud.SetActive(false);
            noInternetHud.SetActive(false);
            levelLoadingText.SetActive(false);
            restorePurchaseHud.SetActive(false);
            tapAfterRVHud.SetActive(false);
            // Replaces the assigned debugDialog with the "DebugPanel" child of menuHud; the menu
            // must contain that child, or .gameObject throws on the null result.
            debugDialog = menuHud.transform.Find("DebugPanel").gameObject;
            pauseButton.SetActive(false);
            blackFaderForRunStart.SetActive(false);
            gameBestScoreText.text = GetStatMaxInRun("Score").ToString();
            // The how-to-play button appears only after at least one run has been counted.
            // OnRunExit counts runs and also turns the button on.
            if (GetStatValueTotal("Runs") > 0)
            {
                howToPlayButton.SetActive(true);
            }
            else
            {
                howToPlayButton.SetActive(false);
            }

            // Defaults to 0, so any positive score beats the record on a first install.
            scoreRecord = TTPlayerPrefs.GetInt("ScoreRecord", 0);
            
            performanceLevelController.Initialize();
            
            // Skipped during a restart, which re-enters this method from the restart coroutine.
            if (!gameFlow.restartAppIsActive)
            {
                Resources.UnloadUnusedAssets();
            }
            
            SetSettingToggles();

            // Debug builds show the build version and debug button and set up the debug panel if a
            // debugManager exists; release builds hide both and blank the text.
            if (Debug.isDebugBuild)
            {
                if (debugManager != null)
                {
                    debugManager.InitDebugPanel();
                }
                buildVersionText.gameObject.SetActive(true);
                buildVersionText.text = dataHolder.buildVersion;
                debugButton.SetActive(true);
            }
            else
            {
                buildVersionText.gameObject.SetActive(false);
                buildVersionText.text = string.Empty;
                debugButton.SetActive(false);
            }

            // Hidden last, which ends the reset splash that the restart coroutine shows before
            // calling this method.
            splashResetHud.SetActive(false);
        }
        
        /// <summary>
        /// Only the first ready event logs the main screen and forces menuState to Main; later
        /// events return at once.
        /// </summary>
        void PSDKWrapper_PSDKReadyEvent () {
                Debug.Log("PSDKWrapper_PSDKReadyEvent psdkReadyFirstTime="+psdkReadyFirstTime);
                if (!psdkReadyFirstTime) {
                        return;
                }
                psdkReadyFirstTime = false;
                psdk.LogMainScreen();
                gameFlow.menuState = TTGameFlow.MenuState.Main;
        }
        

        /// <summary>
        /// Each setting has an on and an off button, and exactly one of each pair is active,
        /// matching TTUserSettings.
        /// </summary>
        private void SetSettingToggles()
        {
            Debug.Log("SetSettingToggles");
            soundIsOnButton.SetActive(TTUserSettings.SfxOn);
            soundIsOffButton.SetActive(!TTUserSettings.SfxOn);
            musicIsOnButton.SetActive(TTUserSettings.MusicOn);
            musicIsOffButton.SetActive(!TTUserSettings.MusicOn);
            vibrateIsOnButton.SetActive(TTUserSettings.VibratesOn);
            vibrateIsOffButton.SetActive(!TTUserSettings.VibratesOn);
        }

        /// <summary>
        /// Revive needs the in-run score to reach both a fixed minimum and a percentage of the
        /// Score maximum. Example with minimum 10, percentage 50 and maximum 37: the threshold is
        /// (int)(0.5*37) = 18, so a score of 15 passes the minimum but fails, and a score of 18
        /// passes.
        /// </summary>
        public bool IsReviveThresholdPassed()
        {
            int scoreInRun = GetStatValueInRun("Score");
            if (scoreInRun < dataHolder.generalData.reviveMinScoreRequirement)
            {
                return false;
            }

            float reviveThresholdPercent = dataHolder.generalData.reviveBestScorePercentageRequirement * 0.01f;
            // The cast to int truncates the threshold before the comparison.
            float reviveValue = (int)(reviveThresholdPercent * GetStatMaxInRun("Score"));
            return scoreInRun >= reviveValue;
        }
        
        
        /// <summary>
        /// Callback of the run-end interstitial; result true means an ad was shown and is logged.
        /// After an expired revive, ReviveCountExpired has already exited the run, so this only
        /// returns to the main menu and clears the flag; every other path exits the run here.
        /// </summary>
        public void OnShowInterstitialAfterRunDone(bool result)
        {
            Debug.Log("OnShowInterstitialAfterRunDone state=" + gameFlow.menuState + " result=" + result);

            if (result)
            {
                psdk.LogEventAdShow();
            }

            if (interstitialNeededAfterReviveExpired)
            {
                interstitialNeededAfterReviveExpired = false;
                gameFlow.menuState = TTGameFlow.MenuState.Main;
                logo.ReactivateInMenu();
                menuParticlesAnimator.gameObject.SetActive(true);   
                exitFromPause = false;
            }
            else
            {
                gameFlow.ExitRun();
            }
        }
        
        /// <summary>
        /// Callback of the fail interstitial. Music paused in HandleInterstitialOnFail resumes
        /// before the loss screens are built.
        /// </summary>
        public void OnShowInterstitialAfterFailDone(bool result)
        {
            Debug.Log("OnShowInterstitialAfterFailDone state=" + gameFlow.menuState + " result=" + result);
            PauseGameMusicByPsdk(false);
            
            if (result)
            {
                psdk.LogEventAdShow();
            }
            OnRunLoseAfterInterstitial();
        }

        /// <summary>
        /// Resumes music and logs a shown ad. It then either enters a run, if
        /// startRunAfterInterstitial is set, or returns menuState to Main.
        /// </summary>
        public void OnShowInterstitialDone(bool result)
        {
            Debug.Log("Psdk OnShowInterstitialDone result=" + result + " state=" + gameFlow.menuState);
            PauseGameMusicByPsdk(false);
            if (result)
            {
                psdk.LogEventAdShow();
            }

            if (startRunAfterInterstitial)
            {
                startRunAfterInterstitial = false;
                gameFlow.EnterRun();
            }
            else {
                gameFlow.menuState = TTGameFlow.MenuState.Main;
            }
        }

        #region OnRunEvents

        /// <summary>
        /// PlayButtonClicked already sets InRun, so the Main check only matters when a run is
        /// entered another way. The score display is reset, and the record styling from
        /// OnScoreUpdate is undone.
        /// </summary>
        public override void OnRunEnter()
        {
            if (gameFlow.menuState == TTGameFlow.MenuState.Main)
            {
                gameFlow.menuState = TTGameFlow.MenuState.InRun;
            }
            gameScoreText.text = "0";
            gameScoreText.color = scoreColor;
            gameBestScoreIcon.SetActive(false);
            gameBestScoreText.gameObject.SetActive(true);
            recordReachedInRun = false;
            menuHud.SetActive(false);
            gameHud.SetActive(true);
            reviveHudWasDisplayed = false;
            psdk.LogEventRun();
            // False marks a fresh start; OnRunContinue logs the same event with true after a
            // revive.
            psdk.LogDDNAMissionStarted(false, GetStatMaxInRun("Score"));
        }
        

        /// <summary>
        /// Clears exitFromPause, so a choice made in an earlier run cannot affect how this one
        /// ends.
        /// </summary>
        public override void OnRunStart()
        {
            gameFlow.menuState = TTGameFlow.MenuState.InRun;
            pauseButton.SetActive(true);
            exitFromPause = false;
        }

        /// <summary>
        /// Runs after every run exit. It counts the run, updates the score and score-line records
        /// and logs the played event, then chooses the next screen. During an app restart it
        /// returns before counting or logging anything.
        /// </summary>
        public override void OnRunExit()
        {
            Debug.Log("OnRunExit state=" + gameFlow.menuState);
            if (gameFlow.restartAppIsActive) {
                return;
            }
            
            pauseHud.SetActive(false);
            reviveHud.SetActive(false);
            gameHud.SetActive(false);
            howToPlayButton.SetActive(true);

            // isRunQuit: true, if quit via pause menu, false is run was failed and quit via gameover hud
            statisticsManager.CountStat("Runs", 1);

            // bounce stats
            bool isNewRecord = true;
            int perfectBounces = GetStatValueInRun("PerfectBounces");
            int bounces = perfectBounces + GetStatValueInRun("SideBounces");
            // Example: 3 perfect and 5 side bounces give 8 bounces, and (int)(100*3/8) = 37. With
            // zero bounces the division is skipped and the result is 0.
            int percentPerfect = bounces > 0 ? (int)(100.0f * perfectBounces / bounces) : 0;

            int score = GetStatValueInRun("Score");
            // Strictly greater, so tying the record does not count as a new one.
            bool isNewRecordScore = scoreRecord < score;
            if (isNewRecordScore) {
                    scoreRecord = score;
                    TTPlayerPrefs.SetInt("ScoreRecord", score);
            }

            int scoreLineRecord = TTPlayerPrefs.GetInt("ScoreLineRecord", -1);
            bool isNewRecordScoreLine = scoreLineRecord < gameFlow.runMaxScoreLineIndex;
            if (isNewRecordScoreLine) {
                    TTPlayerPrefs.SetInt("ScoreLineRecord", gameFlow.runMaxScoreLineIndex);
            }

            // A player-chosen exit is always reported as a quit; otherwise gameFlow.isRunQuit is
            // reported as it stands.
            if (exitFromPause) {
                gameFlow.isRunQuit = true;
            }

            psdk.LogEventPlayed(gameFlow.isRunQuit, bounces, percentPerfect, score, isNewRecordScore, gameFlow.runMaxScoreLineIndex, isNewRecordScoreLine, gameFlow.offeredRevives > 0, gameFlow.usedRevives > 0);
            
            Debug.Log("=== OnRunExit exitFromPause=" + exitFromPause + " BouncesAfterTutorial=" + GetStatValueTotal("BouncesAfterTutorial"));

            // Priority matters. An expired revive always opens game over even though it also set
            // exitFromPause. A player quit, or a run before graceBounces bounces after the
            // tutorial, goes straight to the main menu. Everything else opens game over.
            if (interstitialNeededAfterReviveExpired) {
                    OpenGameoverHud();
            }
            else if (exitFromPause || GetStatValueTotal("BouncesAfterTutorial") < dataHolder.generalData.graceBounces)
            {
                exitFromPause = false;
                Debug.Log("menuHud.SetActive(true)");
                menuHud.SetActive(true);
                menuParticlesAnimator.gameObject.SetActive(true);
                gameFlow.menuState = TTGameFlow.MenuState.Main;
                logo.ReactivateInMenu();
                exitFromPause = false;
            }
            else
            {
                OpenGameoverHud();
            }
        }

        public override void OnRunEnd()
        {
        }

        /// <summary>
        /// Also called directly by HandleReturnFromBackgroundNewSession after gameFlow is forced
        /// into pause.
        /// </summary>
        public override void OnRunPause()
        {
            pauseButton.SetActive(false);
            pauseHud.SetActive(true);
            psdk.LogRunPaused();
        }

        public override void OnRunResume()
        {
            pauseButton.SetActive(true);
            pauseHud.SetActive(false);
        }

        /// <summary>
        /// Reached through ContinueRun after a rewarded-video revive; it hides the revive offer and
        /// re-enables pausing.
        /// </summary>
        public override void OnRunContinue()
        {
            reviveHud.SetActive(false);
            gameFlow.menuState = TTGameFlow.MenuState.InRun;
            pauseButton.SetActive(true);
            psdk.LogDDNAMissionStarted(true, GetStatMaxInRun("Score"));

        }

        /// <summary>
        /// Shows the fail interstitial first; the loss screens are filled only in its callback,
        /// OnRunLoseAfterInterstitial.
        /// </summary>
        public override void OnRunLose()
        {
            if (gameFlow.restartAppIsActive) {
                    return;
            }
            HandleInterstitialOnFail();
        }
        
        /// <summary>
        /// Fills the revive and game-over screens with the same score values and highlights a new
        /// record. A revive is offered only if all five checks pass: revive allowed, threshold
        /// passed, grace bounces done, rewarded video ready, and connection present (checked
        /// without a notice). Otherwise a run with no used revive gets the run-end interstitial,
        /// and a run that already used one exits directly.
        /// </summary>
        public void OnRunLoseAfterInterstitial()
         {
             if (gameFlow.restartAppIsActive)
             {
                 return;
             }

             gameBestScoreText.text = GetStatMaxInRun("Score").ToString();
             reviveScoreText.text = GetStatValueInRun("Score").ToString();
             reviveBestScoreText.text = GetStatMaxInRun("Score").ToString();
             reviveScoreText.color = recordReachedInRun ? bestScoreColor : scoreColor;
             reviveNewHighscoreGO.SetActive(recordReachedInRun);
             reviveBestScoreGO.SetActive(!recordReachedInRun);

             gameoverScoreText.text = reviveScoreText.text;
             gameoverBestScoreText.text = reviveBestScoreText.text;
             gameoverScoreText.color = recordReachedInRun ? bestScoreColor : scoreColor;
             gameoverNewHighscoreGO.SetActive(recordReachedInRun);
             gameoverBestScoreGO.SetActive(!recordReachedInRun);
             gameoverScoreText.text = reviveScoreText.text;

             int perfectBounces = GetStatValueInRun("PerfectBounces");
             int bounces = perfectBounces + GetStatValueInRun("SideBounces");
             int percentPerfect = bounces > 0 ? (int)(100.0f * perfectBounces / bounces) : 0;
             psdk.LogDDNAMissionFailed(gameFlow.usedRevives > 0, gameFlow.runMaxScoreLineIndex, percentPerfect, GetStatValueInRun("Score"));

            Debug.Log("LOSE RUN: isAllowed=" + gameFlow.IsReviveAllowed);
            // Sends the score of this run to the leaderboard whether or not a revive is offered.
            psdk.RequestUpdateLeaderboard(statisticsManager.GetStatValueInRun("Score"));
            if (gameFlow.IsReviveAllowed && IsReviveThresholdPassed() && GetStatValueTotal("BouncesAfterTutorial") >= dataHolder.generalData.graceBounces && psdk.IsRVReady() && CheckConnection(false)) {
                 pauseButton.SetActive(false);
                 reviveHud.SetActive(true);
                 // ReviveCount is the state that SkipReviveClicked and
                 // WatchRVForContinueButtonClicked require.
                 gameFlow.menuState = TTGameFlow.MenuState.ReviveCount;
                 reviveHudWasDisplayed = true;
                 psdk.LogEventRVImpression ("REVIVE");
                 reviveCounter.StartCount();
                 // OnRunExit reports offeredRevives > 0 in the played event.
                 gameFlow.offeredRevives++;
             }
             else if (gameFlow.usedRevives == 0) {
                  HandleInterstitialOnRunEnd();
             }
             else
             {
                 gameFlow.ExitRun();
             }
         }
        

        
        #endregion

        #region OnClickEvents
        /// <summary>
        /// Sets InRun before entering the run, so a second tap fails the Main guard. The particle
        /// close trigger plays, and the particles object is turned off 1 s later through Invoke,
        /// which names the method by string.
        /// </summary>
        public void PlayButtonClicked()
        {
            Debug.Log("PlayButtonClicked state=" + gameFlow.menuState);
            if (gameFlow.menuState != TTGameFlow.MenuState.Main)
            {
                return;
            }
            gameFlow.menuState = TTGameFlow.MenuState.InRun;
            PlaySound(SoundId.ui_button);
            menuParticlesAnimator.SetTrigger("close");
            
            psdk.LogTapToPlay();
            gameFlow.EnterRun();
            Invoke("TurnMenuParticlesOff", 1);
        }

        private void TurnMenuParticlesOff()
        {
            menuParticlesAnimator.gameObject.SetActive(false);   
        }

        /// <summary>
        /// Works only from the main menu and moves to HowToPlay; CloseHowToPlayButtonClicked
        /// requires that state.
        /// </summary>
        public void HowToPlayButtonClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.Main)
            {
                return;
            }
            PlaySound(SoundId.ui_button);
            howToPlayHud.SetActive(true);
            gameFlow.menuState = TTGameFlow.MenuState.HowToPlay;
        }
        
        public void CloseHowToPlayButtonClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.HowToPlay)
            {
                return;
            }

            PlaySound(SoundId.ui_button);
            howToPlayHud.SetActive(false);
            gameFlow.menuState = TTGameFlow.MenuState.Main;
        }

        /// <summary>
        /// Forces menuState back to Main first, so the guard in PlayButtonClicked passes even
        /// though the screen was in HowToPlay.
        /// </summary>
        public void ReplayTutorialButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            gameFlow.Tutorial_State = TTGameFlow.TutorialState.Repeat;
            gameFlow.menuState = TTGameFlow.MenuState.Main;
            howToPlayHud.SetActive(false);
            PlayButtonClicked();
        }

        /// <summary>
        /// gameFlow.PauseRun leads back to OnRunPause, which swaps the pause button for the pause
        /// screen.
        /// </summary>
        public void PauseButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            gameFlow.PauseRun();
        }

        /// <summary>
        /// The resume waits 0.3 s for the pause close animation. isClosePauseAnimationActive stops
        /// more taps until DelayedResume clears it.
        /// </summary>
        public void ResumeButtonClicked()
        {
            if (isClosePauseAnimationActive)
            {
                return;
            }
            
            PlaySound(SoundId.ui_button);
            pauseAnimator.SetTrigger("close");
            isClosePauseAnimationActive = true;
            psdk.LogRunResumed();
            Invoke("DelayedResume", 0.3f);
        }
        
        private void DelayedResume()
        {
            isClosePauseAnimationActive = false;
            gameFlow.ResumeRun();
        }

        /// <summary>
        /// Exits without setting exitFromPause, so OnRunExit picks the menu or game over by the
        /// grace-bounce rule.
        /// </summary>
        public void HomeButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            gameFlow.ExitRun();
        }

        /// <summary>
        /// ReviveCountExit blocks any second tap on skip or watch. exitFromPause makes the later
        /// OnRunExit go to the main menu. After 0.26 s the run-end interstitial is shown, and its
        /// callback calls ExitRun.
        /// </summary>
        public void SkipReviveClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.ReviveCount)
            {
                return;
            }
            
            gameFlow.menuState = TTGameFlow.MenuState.ReviveCountExit;
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            reviveAnimator.SetTrigger("close");
            exitFromPause = true;
            Invoke("DelayedSkipRevive", 0.26f);
             logo.ReactivateInMenu();
             logo.gameObject.SetActive(true);
        }

        /// <summary>
        /// Has no menuState guard and exits the run at once. The flag makes OnRunExit open game
        /// over, and the interstitial waits until that screen is closed.
        /// </summary>
        public void ReviveCountExpired()
        {
            gameFlow.menuState = TTGameFlow.MenuState.ReviveCountExit;
            reviveAnimator.SetTrigger("close");
            exitFromPause = true;
            logo.ReactivateInMenu();
            logo.gameObject.SetActive(true);
            interstitialNeededAfterReviveExpired = true;
            gameFlow.ExitRun();
        }
            
        
        private void DelayedSkipRevive()
        {
            HandleInterstitialOnRunEnd();
        }

        /// <summary>
        /// Stores "ExitFromPause" as the KillingObstacle pref, logs the run as abandoned with its
        /// bounce accuracy, and exits the run after the 0.3 s pause close animation. exitFromPause
        /// makes OnRunExit return to the menu.
        /// </summary>
        public void ExitFromPauseButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            TTPlayerPrefs.SetString("KillingObstacle", "ExitFromPause");
            exitFromPause = true;
            int perfectBounces = GetStatValueInRun("PerfectBounces");
            int bounces = perfectBounces + GetStatValueInRun("SideBounces");
            int percentPerfect = bounces > 0 ? (int) (100.0f * perfectBounces / bounces) : 0;
            psdk.LogDDNAMissionAbandoned(gameFlow.usedRevives > 0, gameFlow.runMaxScoreLineIndex, percentPerfect, GetStatValueInRun("Score"));
            pauseAnimator.SetTrigger("close");
            
            Invoke("DelayedExitFromPause", 0.3f);
        }

        private void DelayedExitFromPause()
        {
            gameFlow.ExitRun();
        }

        /// <summary>
        /// After an expired revive, closing game over starts the run-end interstitial, which then
        /// returns to the menu; otherwise the menu returns at once.
        /// </summary>
        public void CloseGameoverHudButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            gameFlow.RunState = TTGameFlow.IngameState.InMenu;
            
            CloseGameoverHud();

            if (interstitialNeededAfterReviveExpired)
            {
                HandleInterstitialOnRunEnd();
            }
            else
            {
                logo.ReactivateInMenu();
                menuParticlesAnimator.gameObject.SetActive(true);
                gameFlow.menuState = TTGameFlow.MenuState.Main;
            }
        }

        #endregion


        /// <summary>
        /// Overwrites the best text with a "BEST: " prefix, replacing the bare number written by
        /// OnRunLoseAfterInterstitial. If the revive screen was shown it fires "Idle", otherwise
        /// "Open", and it hides the logo.
        /// </summary>
        public void OpenGameoverHud()
        {
            gameoverScoreText.text = statisticsManager.GetStatValueInRun("Score").ToString();
            gameoverBestScoreText.text = "BEST: " + statisticsManager.GetStatMaxInRun("Score");
            Debug.Log("gameoverHud.SetActive(true)");
            gameoverHud.SetActive(true);
            if (reviveHudWasDisplayed)
            {
                gameoverAnimator.SetTrigger("Idle");
            }
            else
            {
                gameoverAnimator.SetTrigger("Open");
            }
            gameFlow.menuState = TTGameFlow.MenuState.GameOver;
            logo.gameObject.SetActive(false);
            logo.ReactivateInMenu();
        }

        /// <summary>
        /// Plays the close animation and hides the screen after 0.25 s only when menuState is
        /// GameOver; in any other state it hides the screen and shows the menu at once. The logo is
        /// re-shown either way.
        /// </summary>
        public void CloseGameoverHud()
        {
            if (gameFlow.menuState == TTGameFlow.MenuState.GameOver)
            {
                gameoverAnimator.SetTrigger("Close");
                Invoke("DelayedCloseGameoverHud", 0.25f);
            }
            else
            {
                gameoverHud.SetActive(false);
                Debug.Log("menuHud.SetActive(true)");
                menuHud.SetActive(true);
            }
            
            logo.gameObject.SetActive(true);
        }
        
        private void DelayedCloseGameoverHud()
        {
            gameFlow.RunState = TTGameFlow.IngameState.InMenu;
            gameoverHud.SetActive(false);
            Debug.Log("menuHud.SetActive(true)");
            menuHud.SetActive(true);
        }

        /// <summary>
        /// Only sets a flag; the restart itself runs on the next Update.
        /// </summary>
        public void HandleReturnFromBackgroundRestartApp()
        {
            pendingHandleReturnFromBackgroundRestartApp = true;
        }

        public void DelayedHandleReturnFromBackgroundRestartApp()
        {
            pendingHandleReturnFromBackgroundRestartApp = false;
            
            StartCoroutine(HandleReturnFromBackgroundRestartAppCoro());
        }
        
        /// <summary>
        /// Keeps restartAppIsActive true while it ends any active run, so the run callbacks, RV
        /// handlers and music helper return early. The whole body runs before its single yield, so
        /// it finishes within the StartCoroutine call and the flag is cleared in the same frame.
        /// </summary>
        public IEnumerator HandleReturnFromBackgroundRestartAppCoro() {
            Debug.Log("HandleReturnFromBackgroundRestartApp state=" + gameFlow.menuState);
            gameFlow.restartAppIsActive = true;
            startRunAfterInterstitial = false;
            reviveCounter.StopCount();
            Debug.Log("HandleReturnFromBackgroundRestartApp splashResetHud activated");
            splashResetHud.SetActive(true);


            
            // Exits the run only when gameFlow is not already in the menu; exitFromPause is
            // cleared first so no quit is recorded.
            if (gameFlow.State != TTGameFlow.GameState.Menu)
            {
                exitFromPause = false;
                gameFlow.ExitRun();
            }
            
            PrepareSceneAfterDataLoad();
            psdk.TellPsdkAppIsReady(networkCheck);

            gameFlow.menuState = TTGameFlow.MenuState.Main;
            gameFlow.restartAppIsActive = false;
            logo.ReactivateInMenu();
            menuParticlesAnimator.gameObject.SetActive(true);

            yield return null;
        }
            
        /// <summary>
        /// A new session during play or pause forces the paused state and shows the pause screen;
        /// the wrapper is then told the app is ready.
        /// </summary>
        public void HandleReturnFromBackgroundNewSession() {
            Debug.Log("HandleReturnFromBackgroundNewSession state=" + gameFlow.menuState);
            if (gameFlow.State == TTGameFlow.GameState.Play || gameFlow.State == TTGameFlow.GameState.Pause) {

                gameFlow.ForcePauseStateAtNewSession();
                OnRunPause();
            }

            psdk.TellPsdkAppIsReady(networkCheck);
        }

        /// <summary>
        /// Interstitial state makes every Main-guarded button ignore taps until
        /// OnShowInterstitialAfterRunDone runs.
        /// </summary>
        public void HandleInterstitialOnRunEnd()
        {
            Debug.Log("HandleInterstitialOnRunEnd state=" + gameFlow.menuState);
            gameFlow.menuState = TTGameFlow.MenuState.Interstitial;
            psdk.ShowInterstitialPreLevel().Then(result =>
            {
                OnShowInterstitialAfterRunDone(result);
            });
        }
        
        /// <summary>
        /// Music stays paused until OnShowInterstitialAfterFailDone resumes it.
        /// </summary>
        public void HandleInterstitialOnFail()
        {
            Debug.Log("HandleInterstitialOnFail state=" + gameFlow.menuState);
            gameFlow.menuState = TTGameFlow.MenuState.Interstitial;
            PauseGameMusicByPsdk(true);
            psdk.ShowInterstitialFail().Then(result =>
            {
                OnShowInterstitialAfterFailDone(result);
            });

        }

        /// <summary>
        /// Toggles the debug panel, saving menuState on open and restoring it on close; while open,
        /// menuState is Debug, so the back button closes it.
        /// </summary>
        public void DebugButtonClicked() {
            Debug.Log("DebugButtonClicked state=" + gameFlow.menuState);
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            debugDialog.SetActive(!debugDialog.activeSelf);
            if (debugDialog.activeSelf)
            {
                gameFlow.menuStateBeforeDebug = gameFlow.menuState;
                gameFlow.menuState = TTGameFlow.MenuState.Debug;
            }
            else
            {
                gameFlow.menuState = gameFlow.menuStateBeforeDebug;
            }
        }

        public void DebugResetAppButtonClicked() {
            HandleReturnFromBackgroundRestartApp();
        }
        
        public void DebugActionButtonClicked(string action) {
            PlaySound(SoundId.ui_button);
            Debug.Log("DebugDebugActionButtonClicked : "+action);
            // Saves the sound and music settings before DeleteAll wipes every pref, writes them
            // back, then resets statistics and clears stored transactions.
            if (action == "ResetGame") {
                bool isSoundOn = TTUserSettings.SfxOn;
                bool isMusicOn = TTUserSettings.MusicOn;
                TTPlayerPrefs.DeleteAll();
                TTUserSettings.SfxOn = isSoundOn;
                TTUserSettings.MusicOn = isMusicOn;
                statisticsManager.DebugResetGame();
               psdk.ClearTransactions();
            }
            else if (action == "UnlockAll") {
            }
        }
        
        /// <summary>
        /// Requires ReviveCount and moves to ReviveCountExit, so skip and watch cannot both run;
        /// the video is requested after the 0.25 s close animation.
        /// </summary>
        public void WatchRVForContinueButtonClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.ReviveCount)
            {
                return;
            }

            gameFlow.menuState = TTGameFlow.MenuState.ReviveCountExit;
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            reviveAnimator.SetTrigger("close");
            Invoke("WatchRVForContinueDelayed", 0.25f);
        }

        public void WatchRVForContinueDelayed()
        {
            // Set before the request, so the shared success and fail handlers know the video was
            // for a revive.
            rvReason = RVReason.ContinueGame;
            // With no connection no video is requested: it counts as failed, so the run ends, and
            // the no-internet notice then appears over the screen that follows, to which its OK
            // returns.
            if (CheckConnection(false))
            {
                psdk.LogEventRV("REVIVE"); 
                // Done receives true when the video finished with a reward; anything else goes to
                // OnRVFail, which ends the run.
                psdk.ShowRV().Done(result => {
                    if (result) {
                        OnRVSuccess();
                    } else {
                        OnRVFail();
                    }
                });
            }
            else
            {
                OnRVFail();
                CheckConnection(true);
            }
        }
        
        /// <summary>
        /// A completed revive video does not resume play at once: it counts the revive and shows a
        /// screen that waits for a tap. TapAfterRVHudClicked then calls ContinueRun.
        /// </summary>
        public void OnRVSuccess()
        {
            if (gameFlow.restartAppIsActive)
            {
                return;
            }
            if (rvReason == RVReason.ContinueGame)
            {
                 psdk.LogEventRVComplete("REVIVE"); 
                 
                 gameFlow.usedRevives++;
                 tapAfterRVHud.SetActive(true);
                 gameFlow.menuState = TTGameFlow.MenuState.WaitForTapAfterRV;
            }
        }

        /// <summary>
        /// Only in WaitForTapAfterRV; ContinueRun leads to OnRunContinue, which sets InRun again.
        /// </summary>
        public void TapAfterRVHudClicked() {
            if (gameFlow.menuState != TTGameFlow.MenuState.WaitForTapAfterRV)
            {
                return;
            }
            tapAfterRVHud.SetActive(false);
            gameFlow.ContinueRun();
        }
        
        /// <summary>
        /// Ends the run without setting exitFromPause, so OnRunExit applies the grace-bounce rule
        /// to choose the menu or game over.
        /// </summary>
        public void OnRVFail()
        {
            if (gameFlow.restartAppIsActive)
            {
                return;
            }
            if (rvReason == RVReason.ContinueGame)
            {
                 gameFlow.ExitRun();
            }
        }
        
        /// <summary>
        /// With no connection the no-internet notice is shown and nothing else happens; the button
        /// swap waits for OnSocialAuthenticate.
        /// </summary>
        public void SocialConnectButtonClicked()
        {
            if (CheckConnection(true))
            {
                PlaySound(SoundId.ui_button);
                inputListener.ButtonWasTapped();
                Debug.Log("Social Connect clicked");
                psdk.RequestSocialConnect();
            }
        }
        
        /// <summary>
        /// Swaps the buttons right after requesting the disconnect, without waiting for a sign-out
        /// event.
        /// </summary>
        public void SocialDisconnectButtonClicked()
        {
            if (CheckConnection(true))
            {
                PlaySound(SoundId.ui_button);
                inputListener.ButtonWasTapped();
                Debug.Log("Social Disconnect clicked");
                psdk.RequestSocialDisconnect();
                socialDisconnectButton.SetActive(false);
                socialConnectButton.SetActive(true);
            }
        }
        
        public void OnSocialAuthenticate(bool result)
        {
            if (result)
            {
                socialConnectButton.SetActive(false);
                socialDisconnectButton.SetActive(true);
            }
        }

        public void OnSocialSignout()
        {
            socialDisconnectButton.SetActive(false);
            socialConnectButton.SetActive(true);
        }

        /// <summary>
        /// Opens from the main menu or the game-over screen; achievements open only from the main
        /// menu.
        /// </summary>
        public void LeaderboardButtonClicked()
        {
            if (!IsMenuMain() && !IsMenuGameOver())
            {
                return;
            }

            if (CheckConnection(true))
            {
                PlaySound(SoundId.ui_button);
                inputListener.ButtonWasTapped();
                Debug.Log("Leaderboard clicked");
                psdk.RequestOpenLeaderboard();
            }
        }

        public void AchivementsButtonClicked()
        {
            if (!IsMenuMain())
            {
                return;
            }
            if (CheckConnection(true))
            {
                PlaySound(SoundId.ui_button);
                inputListener.ButtonWasTapped();
                Debug.Log("Achivements clicked");
                psdk.RequestOpenAchivements();
            }
        }
        
        /// <summary>
        /// Acts only if the connection is up and the more-apps ad is ready. menuState stays
        /// MoreApps, blocking Main-guarded buttons, until the Done callback calls MoreAppsEnded.
        /// </summary>
        public void MoreAppsClicked()
        {
            Debug.Log("MoreAppsClicked");
            if (!IsMenuMain())
            {
                return;
            }
            if (CheckConnection(true)){
                if (psdk.IsMoreAppsReady())
                {
                    PlaySound(SoundId.ui_button);
                    inputListener.ButtonWasTapped();
                    gameFlow.menuState = TTGameFlow.MenuState.MoreApps;
                    psdk.RequestMoreApps().Done(result =>
                    {
                        MoreAppsEnded();
                    });

                }
            }

        }

        public void MoreAppsEnded()
        {
            PSDKWrapper.NativeLog("MoreAppsEnded");
            gameFlow.menuState = TTGameFlow.MenuState.Main;
        }
        
        /// <summary>
        /// Plays the click before the connection check, so the sound plays even when the notice
        /// appears.
        /// </summary>
        public void RateUsButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            if (CheckConnection(true))
            {
                psdk.RequestRateUs();
            }
        }

        /// <summary>
        /// Opens from the main menu, game over, or pause. From the menu it hides menuHud; from game
        /// over it leaves that screen active behind settings; from pause it hides the pause screen
        /// but leaves menuState unchanged. The prior state is saved for
        /// CloseSettingsHudAfterAnimation.
        /// </summary>
        public void OpenSettingsButtonClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.Main && gameFlow.menuState != TTGameFlow.MenuState.GameOver && !IsPaused())
            {
                return;
            }

            settingHudIsOpen = true;

            if (dataHolder && dataHolder.psdkData) {
                // The restore button shows only on iOS and only until a restore has succeeded; the
                // Unity object checks guard against dataHolder or psdkData being missing.
                restorePurcahseButton.SetActive(dataHolder.psdkData.IsIOS && !TTUserSettings.PurchasesRestored);
            }
            inputListener.ButtonWasTapped();
            PlaySound(SoundId.ui_button);
            socialConnectButton.SetActive(psdk.ShouldShowSocialConnectButton());
            socialDisconnectButton.SetActive(psdk.ShouldShowSocialDisconnectButton());
            gameFlow.menuStateBeforeSettings = gameFlow.menuState;
            if (gameFlow.menuState == TTGameFlow.MenuState.Main)
            {
                menuHud.SetActive(false);
                gameFlow.menuState = TTGameFlow.MenuState.MenuSettings;

            }
            else if (gameFlow.menuState == TTGameFlow.MenuState.GameOver)
            {
                gameFlow.menuState = TTGameFlow.MenuState.MenuSettings;
            }
            else if (IsPaused())
            {
                pauseHud.SetActive(false);
            }
            settingsHud.SetActive(true);
            OnSettingsOpened();
        }

        /// <summary>
        /// Closes when menuState is MenuSettings, or when paused with settings open. In menus,
        /// MenuSettingsChange blocks more taps during the 0.15 s animation, after which the saved
        /// state is restored. From pause, the pause screen comes back at once.
        /// </summary>
        public void CloseSettingsButtonClicked()
        {
            if (gameFlow.menuState != TTGameFlow.MenuState.MenuSettings)
            {
                if (!IsPaused() || !settingHudIsOpen)
                {
                    return;
                }
            }

            settingHudIsOpen = false;
            inputListener.ButtonWasTapped();
            PlaySound(SoundId.ui_button);
            if (IsPaused())
            {
                settingsHud.SetActive(false);
                pauseHud.SetActive(true);
            } else if (gameFlow.menuStateBeforeSettings == TTGameFlow.MenuState.Main) // main menu
            {
                gameFlow.menuState = TTGameFlow.MenuState.MenuSettingsChange;
                Debug.Log("menuHud.SetActive(true)");
                menuHud.SetActive(true);
                settingsAnimator.SetTrigger("Close");
                Invoke("CloseSettingsHudAfterAnimation", 0.15f);
            }
            else // game over menu
            {
                gameFlow.menuState = TTGameFlow.MenuState.MenuSettingsChange;
                Debug.Log("gameoverHud.SetActive(true)");
                gameoverHud.SetActive(true);
                settingsAnimator.SetTrigger("Close");
                Invoke("CloseSettingsHudAfterAnimation", 0.15f);
            }
            OnSettingsClosed();
        }

        /// <summary>
        /// Restores the state saved in OpenSettingsButtonClicked, which is Main or GameOver.
        /// </summary>
        private void CloseSettingsHudAfterAnimation()
        {
            settingsHud.SetActive(false);
            gameFlow.menuState = gameFlow.menuStateBeforeSettings;
        }

        /// <summary>
        /// Saves the setting, starts or stops music and logs a mute, then syncs the on and off
        /// buttons.
        /// </summary>
        public void MusicToggleChanged(bool shouldTurnOn)
        {
            inputListener.ButtonWasTapped();
            PlaySound(SoundId.ui_button);
            TTUserSettings.MusicOn = shouldTurnOn;
            Debug.Log("Music turned "+(shouldTurnOn? "on" : "off"));
            if (shouldTurnOn)
            {
                audioManager.MusicTurnedOn();
            }
            else {
                audioManager.MusicTurnedOff();
                psdk.LogEventMuteMusic();
            }
            SetSettingToggles();
        }
        
        public void SoundToggleChanged(bool shouldTurnOn)
        {
            inputListener.ButtonWasTapped();
            // The click is issued before disabling and after enabling, so it is sent while SfxOn
            // is true in both directions.
            if (!shouldTurnOn)
            {
                PlaySound(SoundId.ui_button); 
            }
            TTUserSettings.SfxOn = shouldTurnOn;
            if (!shouldTurnOn) {
                    psdk.LogEventMuteSound();
            }
            if (shouldTurnOn)
            {
                PlaySound(SoundId.ui_button); 
            }
            Debug.Log("Sound turned "+(shouldTurnOn? "on" : "off"));
            SetSettingToggles();
        }
    
        public void VibrateToggleChanged(bool shouldTurnOn)
        {
            inputListener.ButtonWasTapped();
            PlaySound(SoundId.ui_button); 
            TTUserSettings.VibratesOn = shouldTurnOn;

            if (!shouldTurnOn) {
                    psdk.LogEventMuteVibration();
            }
            Debug.Log("Vibrate turned "+(shouldTurnOn? "on" : "off"));
            SetSettingToggles();
        }

        /// <summary>
        /// Does nothing during an app restart. Resuming plays music only if the user has it
        /// enabled, so an ad cannot switch on muted music.
        /// </summary>
        private void PauseGameMusicByPsdk(bool isPaused) {
            Debug.Log("PauseGameMusicByPsdk isPaused=" + isPaused);
            if (gameFlow.restartAppIsActive) {
                    return;
            }

            if (isPaused) {
                audioManager.MusicTurnedOff();
            } else {
                if (TTUserSettings.MusicOn)
                {
                    audioManager.MusicTurnedOn();
                }
            }
        }

        /// <summary>
        /// Once the live score passes the saved record, the score turns the record colour and the
        /// best-score text gives way to the icon; OnRunEnter undoes this.
        /// </summary>
        public void OnScoreUpdate() {
            int score = statisticsManager.GetStatValueInRun("Score");
            gameScoreText.text = score.ToString();
            if (score > scoreRecord)
            {
                recordReachedInRun = true;
                gameScoreText.color = bestScoreColor;
                gameBestScoreIcon.SetActive(true);
                gameBestScoreText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Static helpers used as guards by the leaderboard, achievements and more-apps handlers.
        /// </summary>
        public static bool IsMenuMain()
        {
            return gameFlow.menuState == TTGameFlow.MenuState.Main;
        }
        
        public static bool IsMenuGameOver()
        {
            return gameFlow.menuState == TTGameFlow.MenuState.GameOver;
        }


        public void PlayerTouchScreen(Vector3 pos) {
                menuStateAtTouchStart = gameFlow.menuState;
        }

        /// <summary>
        /// Maps the back key to the handler of the matching on-screen control for the current game
        /// and menu state. In Loading or Main it quits the app; any state not listed does nothing.
        /// </summary>
        public void OnEscapePressed()
        {
                PSDKWrapper.NativeLog("Android back button state="+gameFlow.State+" menuState="+gameFlow.menuState);
                switch(gameFlow.State) {
                        case TTGameFlow.GameState.StartPlay:
                        case TTGameFlow.GameState.Play:
                        case TTGameFlow.GameState.EndPlay:
                                PauseButtonClicked();
                                break;
                        case TTGameFlow.GameState.Pause:
                                if (settingHudIsOpen) {
                                        CloseSettingsButtonClicked();
                                } else {
                                        ResumeButtonClicked();
                                }
                                break;
                        case TTGameFlow.GameState.LoseDialog:
                                SkipReviveClicked();
                                break;
                        case TTGameFlow.GameState.Menu:
                                switch(gameFlow.menuState) {
                                        case TTGameFlow.MenuState.Loading:
                                        case TTGameFlow.MenuState.Main:
                                                Application.Quit();
                                                break;
                                        case TTGameFlow.MenuState.GameOver:
                                                CloseGameoverHudButtonClicked();
                                                break;
                                        case TTGameFlow.MenuState.MenuSettings:
                                                CloseSettingsButtonClicked();
                                                break;
                                        case TTGameFlow.MenuState.HowToPlay:
                                                CloseHowToPlayButtonClicked();
                                                break;
                                        case TTGameFlow.MenuState.NoInternet:
                                                NoInternetOkButtonClicked();
                                                break;
                                        case TTGameFlow.MenuState.Debug:
                                                DebugButtonClicked();
                                                break;
                                }
                                break;
                }
                return;
        }
        
        /// <summary>
        /// Returns true when online. When offline and showNotice is true, it saves menuState,
        /// switches to NoInternet and shows the notice, whose OK button restores the saved state.
        /// </summary>
        public bool CheckConnection(bool showNotice) {
            if (networkCheck.HasInternetConnection()) {
                return true;
            }
            if (showNotice) {
                gameFlow.menuStateBeforeNoInternet = gameFlow.menuState;
                gameFlow.menuState = TTGameFlow.MenuState.NoInternet; 
                noInternetHud.SetActive(true);
            }
            return false;

        }

        public void NoInternetOkButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            inputListener.ButtonWasTapped();
            noInternetHud.SetActive(false);
            gameFlow.menuState = gameFlow.menuStateBeforeNoInternet;
        }
    
        public void TermsOfUseButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            // Opens the terms page in the system browser.
            Application.OpenURL("https://tabtale.com/terms_of_use_none_multiview.html");
        }
        
        public void PrivacyPolicyButtonClicked()
        {
            PlaySound(SoundId.ui_button);
            // Opens the privacy page in the system browser.
            Application.OpenURL("https://tabtale.com/privacy_policy_none_multiview.html");
        }


        /// <summary>
        /// If a restore is already in progress it only shows the screen again, without a new
        /// request. Otherwise it needs a connection, saves menuState for
        /// CloseRestorePurchaseHudClicked and starts the request; BillingPurchaseRestored later
        /// writes the outcome text.
        /// </summary>
        public void RestoreButtonClicked() {
            PlaySound(SoundId.ui_button);
            if (psdk.IsRetoreInProgress() == true) {
                restorePurchaseHud.SetActive(true);
                restorePurchaseText.text = "Connecting to store..";
            }
            else if (CheckConnection(true)) {
                gameFlow.menuStateBeforeRestoreHud = gameFlow.menuState;
                gameFlow.menuState = TTGameFlow.MenuState.RestoreHud;
                restorePurchaseHud.SetActive(true);
                restorePurchaseText.text = "Connecting to store..";
                psdk.RequestRestorePurchases();
            }
        }

        /// <summary>
        /// Already-owned items are ignored silently. A noads tap is logged before the connection
        /// check, so it is logged even offline.
        /// </summary>
        public void PurchaseButtonClicked(string itemId) {
                if (psdk.IsPurchased(itemId) == true) {
                    return;
                }

                PlaySound(SoundId.ui_button);
                if (itemId == "noads") {
                        psdk.LogNoAdsButtonClicked();
                }

                if (CheckConnection(true)) {
                    psdk.PurchaseItem(itemId);
                }
        }

        /// <summary>
        /// Maps the store id back to an item id; buying noads hides the banner and both the no-ads
        /// and restore buttons, and marks purchases as restored.
        /// </summary>
        public void BillingPurchaseCompleted(string iapId) {
            string itemId = dataHolder.psdkData.GetItemIdOfIapId(iapId);

            if (itemId == "noads") {
                psdk.HideBanner();
                noAdsButton.SetActive(false);
                restorePurcahseButton.SetActive(false);
                TTUserSettings.PurchasesRestored = true;
            }
            
        }

        public void BillingPurchaseFailed(string iapmId)
        {
            Debug.Log("BillingPurchaseCompleted id="+iapmId);
        }

        /// <summary>
        /// On success the banner and no-ads button are hidden only if noads is owned. Either way
        /// the result is saved and the restore button is shown again only after a failure.
        /// </summary>
        public void BillingPurchaseRestored(bool result) {
            PSDKWrapper.NativeLog("Hud Manager::Billing Purchase Restored::" + result);
            if (result) {
                if (psdk.IsPurchased("noads")) {
                    psdk.HideBanner();
                    noAdsButton.SetActive(false);
                }
                restorePurchaseText.text = "Restore successful";
            } else {
                restorePurchaseText.text = "Restore failed";
            }

            TTUserSettings.PurchasesRestored = result;
            restorePurcahseButton.SetActive(!result);
        }

        /// <summary>
        /// Returns to the state saved when the restore screen was opened.
        /// </summary>
        public void CloseRestorePurchaseHudClicked()
        {
            gameFlow.menuState = gameFlow.menuStateBeforeRestoreHud;
            restorePurchaseHud.SetActive(false);
        }

        /// <summary>
        /// Shows the no-ads button only when billing reports that noads is not owned.
        /// </summary>
        public void OnBillingInit() {
                bool isPurchasedNoAds = psdk.IsPurchased("noads");
                PSDKWrapper.NativeLog("OnBillingInit: noads isPurchased = "+isPurchasedNoAds);
                noAdsButton.SetActive(!isPurchasedNoAds);
        }

    }
}
