/*
 * Holds the game and in-run state of a session and broadcasts each change as a RunEvent to a
 * static listener list. TTBehaviour instances join and leave this list in Awake and OnDestroy.
 * EnterRun resets per-run counters, fires Enter, then goes straight into StartRun. A run then
 * moves through pause and resume, or lose and continue, to EndRun and ExitRun. Each method sets
 * the new state before broadcasting, so listeners see it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik {
    public class TTGameFlow : MonoBehaviour {
        /// <summary>
        /// Static and shared by the whole app, so listeners outlive any single flow instance until
        /// they remove themselves.
        /// </summary>
        public static List<System.Action<RunEvent>> flowEventListeners = new List<System.Action<RunEvent>>();

        public enum GameState { Menu, StartPlay, Play, Pause, LoseDialog, EndPlay };

        public enum IngameState { InMenu, Normal, Tutorial, Paused, WinHud };

        public enum MenuState {
            Loading,
            Main,
            GameOver,
            InRun,
            ReviveCount,
            ReviveCountExit,
            MoreApps,
            Interstitial,
            MenuSettings,
            MenuSettingsChange,
            NoInternet,
            Debug,
            RestoreHud,
            WaitForTapAfterRV,
            HowToPlay
        };

        public enum RunEvent { Enter, Start, Pause, Resume, End, Lose, Continue, Exit };

        public enum TutorialState {
            First,
            After,
            Repeat
        };

        protected static DataHolder dataHolder;

        public TTGameFlow.MenuState menuStateBeforeDebug = TTGameFlow.MenuState.Main;
        public TTGameFlow.MenuState menuStateBeforeSettings = TTGameFlow.MenuState.Main;
        public TTGameFlow.MenuState menuStateBeforeRestoreHud = TTGameFlow.MenuState.Main;

        GameState state;
        IngameState runState;
        IngameState prevRunState;
        TutorialState tutorialState;

        public MenuState menuState;
        public MenuState menuStateBeforeNoInternet;

        bool extraLifeUsedInRun;

        public int allowedRevives;
        public int offeredRevives;
        public int usedRevives;

        public bool restartAppIsActive;

        public int runMaxScoreLineIndex;
        public bool isScoreRecord;

        public bool isRunQuit;

        public GameState State {
            get { return state; }
        }

        /// <summary>
        /// The setter records the previous value, but this class's own methods write the field
        /// directly, so PrevRunState changes only through the property.
        /// </summary>
        public IngameState RunState {
            get { return runState; }
            set {
                prevRunState = runState;
                runState = value;
            }
        }

        public IngameState PrevRunState {
            get { return prevRunState; }
        }

        public TutorialState Tutorial_State {
            get { return tutorialState; }
            set { tutorialState = value; }
        }

        public void ReturnToPrevRunState() {
            // The setter stores the current state as the previous one, so after the call the two
            // states have swapped.
            RunState = prevRunState;
        }

        /// <summary>
        /// Changes the state without broadcasting Pause, so listeners are not told.
        /// </summary>
        public void ForcePauseStateAtNewSession() {
            state = GameState.Pause;
        }

        /// <summary>
        /// With allowedRevives 1, this is true at the start of a run and false after one
        /// ContinueRun.
        /// </summary>
        public bool IsReviveAllowed {
            get { return usedRevives < allowedRevives; }
        }

        /// <summary>
        /// Listeners run on a copy of the list, so one that adds or removes listeners during
        /// dispatch does not break the loop.
        /// </summary>
        private void CallEvent(RunEvent eventType) {
            List<System.Action<RunEvent>> list = new List<System.Action<RunEvent>>();
            foreach (System.Action<RunEvent> action in flowEventListeners)
                list.Add(action);
            foreach (System.Action<RunEvent> listener in list)
                listener(eventType);
            list.Clear();
        }

        void Log(string log) {
            Debug.Log("Flow: " + log);
        }

        void Start() {
            state = GameState.Menu;
            dataHolder = Singleton<DataHolder>.Instance;
            // A missing key reads as false, leaving the tutorial state at its default.
            bool tutorialCompleted = TTPlayerPrefs.GetBool("TutorialCompleted");
            if (tutorialCompleted) {
                tutorialState = TutorialState.After;
            }
        }

        public void EnterRun() {
            Log("ENTER RUN");
            state = GameState.StartPlay;
            extraLifeUsedInRun = false;
            allowedRevives = dataHolder.generalData.allowedRevives;
            usedRevives = 0;
            offeredRevives = 0;
            isScoreRecord = false;
            runMaxScoreLineIndex = -1;
            isRunQuit = false;
            // Enter listeners run while the state is StartPlay, so IsPlaying is still false for
            // them.
            CallEvent(RunEvent.Enter);
            StartRun();
        }

        public void StartRun() {
            // Start listeners see Normal; the switch to Tutorial happens only after they have run.
            runState = IngameState.Normal;
            state = GameState.Play;
            CallEvent(RunEvent.Start);
            if (Tutorial.IsActive)
                runState = IngameState.Tutorial;
            else
                runState = IngameState.Normal;
        }

        public void EndRun() {
            state = GameState.EndPlay;
            runState = IngameState.Paused;
            CallEvent(RunEvent.End);
        }

        public void ExitRun() {
            state = GameState.Menu;
            runState = IngameState.InMenu;
            CallEvent(RunEvent.Exit);
        }

        public void PauseRun() {
            // Pausing works only from Play, so a second pause or one after a loss is ignored.
            if (state != GameState.Play)
                return;
            state = GameState.Pause;
            runState = IngameState.Paused;
            CallEvent(RunEvent.Pause);
        }

        public void ResumeRun() {
            state = GameState.Play;
            runState = Tutorial.IsActive ? IngameState.Tutorial : IngameState.Normal;
            CallEvent(RunEvent.Resume);
        }

        public void LoseRun(bool winOverride = false) {
            // LoseDialog is not a run-session state for TTBehaviour.IsInRunSession.
            state = GameState.LoseDialog;
            runState = IngameState.Paused;
            CallEvent(RunEvent.Lose);
        }

        public void ContinueRun() {
            // Each continue uses up one of the allowed revives counted by IsReviveAllowed.
            usedRevives++;
            state = GameState.Play;
            runState = IngameState.Normal;
            CallEvent(RunEvent.Continue);
        }

        /// <summary>
        /// Unity calls this with true when the app loses focus or goes to the background, which
        /// pauses a run in play.
        /// </summary>
        void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus && state == GameState.Play)
                PauseRun();
        }
    }
}
