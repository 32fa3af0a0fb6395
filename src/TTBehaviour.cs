/*
 * Base class for game components. The first Awake fills static references that all subclasses
 * share, found by scene object names. Each instance subscribes to the game flow's run events and
 * routes them to virtual OnRun hooks. It also offers helpers for state queries, statistics, score,
 * sound and debug watches. OnDestroy removes the subscription and any watches the instance
 * registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	public abstract class TTBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Static, so the scene lookups run only in the first Awake of any subclass.
		/// </summary>
		private static bool initializedReferences = false;
	
		protected static TTDebugManager debugManager;
		public static TTGameFlow gameFlow;
		public static DataHolder dataHolder;
		protected static TTAudioManager audioManager = null;
		protected static TTStatisticsManager statisticsManager;
		protected static GameSpeedManager gameSpeedManager;

        protected static PlatformController2 platformController;

        protected static ScriptableGeneralData data;

		/// <summary>
		/// Starts with an empty delegate, so raising it needs no null check.
		/// </summary>
		public static event System.Action OnScoreUpdated = delegate { };

		/// <summary>
		/// Watchers registered by this instance, kept so OnDestroy can unregister them.
		/// </summary>
		private Dictionary<string, System.Action> watches = new Dictionary<string, System.Action>();

		/// <summary>
		/// Overrides must call base.Awake; otherwise the instance receives no run events and may
		/// see the shared references unset.
		/// </summary>
		public virtual void Awake()
		{
			if(!initializedReferences)
			{
				InitializeReferences();
			}

			TTGameFlow.flowEventListeners.Add(OnRunEvent);
		}
		
		public virtual void OnDestroy()
		{
			TTGameFlow.flowEventListeners.Remove(OnRunEvent);
			
			// debugManager stuff
			foreach( string varName in watches.Keys )
			{
				debugManager.RequestUnwatchParam(varName, watches[varName]);
			}
			watches.Clear();
		}
		
		/// <summary>
		/// Relies on objects named GameServices and MenuCanvas and on a fixed child path down to
		/// DebugContent; a missing one makes the chain throw. The platform controller stays null if
		/// the scene has none.
		/// </summary>
		private void InitializeReferences()
		{
			GameObject gameServices = GameObject.Find("GameServices");
			GameObject gameManager = GameObject.Find("GameManager");
			
			dataHolder = Singleton<DataHolder>.Instance;
			gameFlow = gameServices.GetComponent<TTGameFlow>();

			audioManager = gameServices.GetComponent<TTAudioManager>();
			debugManager = GameObject.Find("MenuCanvas").transform.Find("MainScreen").transform.Find("MenuHud").Find("DebugPanel").Find("ParamsScroll").Find("Viewport").Find("DebugContent").GetComponent<TTDebugManager>();
			statisticsManager = gameServices.GetComponent<TTStatisticsManager>();
			gameSpeedManager = gameServices.GetComponent<GameSpeedManager>();
            platformController = GameObject.FindObjectOfType<PlatformController2>();

            data = dataHolder.generalData;

            initializedReferences = true;
		}

		/// <summary>
		/// Walks depth first and appends every tagged descendant, excluding the base object, to the
		/// caller's list. A tagged child A with a tagged child B yields [A, B].
		/// </summary>
		protected void FindChildrenByTag(GameObject baseObject, string tag, List<GameObject> childrenList)
		{
			for(int i=0;i<baseObject.transform.childCount;i++)
			{
				GameObject childObject = baseObject.transform.GetChild(i).gameObject;
				if(childObject.CompareTag(tag))
				{
					childrenList.Add(childObject);
				}
				if(childObject.transform.childCount > 0)
				{
					FindChildrenByTag(childObject, tag, childrenList);
				} 
			}
		}

		public void OnRunEvent(TTGameFlow.RunEvent runEvent)
		{
			switch (runEvent) {
				case TTGameFlow.RunEvent.Enter:		OnRunEnter ();		break;
				case TTGameFlow.RunEvent.Start: 	OnRunStart ();		break;
				case TTGameFlow.RunEvent.Pause:		OnRunPause ();		break;
				case TTGameFlow.RunEvent.Resume:	OnRunResume ();		break;
				case TTGameFlow.RunEvent.End:		OnRunEnd ();		break;
				case TTGameFlow.RunEvent.Lose:		OnRunLose ();		break;
				case TTGameFlow.RunEvent.Continue:	OnRunContinue ();	break;
				case TTGameFlow.RunEvent.Exit:		OnRunExit ();		break;
			}
		}
		
		public virtual void OnRunEnter()		{}
		public virtual void OnRunStart()		{}
		public virtual void OnRunPause()		{}
		public virtual void OnRunResume()		{}
		public virtual void OnRunEnd()			{}
		public virtual void OnRunLose()			{}
		public virtual void OnRunContinue()		{}
		public virtual void OnRunExit()			{}

		
		/// <summary>
		/// Watching the same name again replaces the dictionary entry, so only the latest watcher
		/// is unwatched on destroy.
		/// </summary>
		protected void WatchParam(string name, System.Action watcher)
		{
			debugManager.RequestWatchParam(name, watcher);
			watches[name] = watcher;
		}
		
		protected bool IsPlayStart()
		{
			// The Unity object-to-bool check makes every state query false while gameFlow is null
			// or destroyed.
			return gameFlow && gameFlow.State == TTGameFlow.GameState.StartPlay;
		}

		protected bool IsPlayEnd()
		{
			return gameFlow && gameFlow.State == TTGameFlow.GameState.EndPlay;
		}
		public bool IsPlaying()
		{
			return gameFlow && gameFlow.State == TTGameFlow.GameState.Play;
		}
		protected bool IsPlayingNormal()
		{
			return gameFlow && gameFlow.RunState == TTGameFlow.IngameState.Normal;
		}

		protected bool IsWinHud()
		{
			return gameFlow && gameFlow.RunState == TTGameFlow.IngameState.WinHud;
		}
		
		protected bool IsPaused()
		{
			return gameFlow && gameFlow.State == TTGameFlow.GameState.Pause;
		}
		
		/// <summary>
		/// True in StartPlay, Play, Pause and EndPlay; false in Menu and LoseDialog.
		/// </summary>
		protected bool IsInRunSession()
		{
			return IsPlaying() || IsPaused() || IsPlayStart() || IsPlayEnd();
		}
		
		protected bool IsInMenu()
		{
			return gameFlow && gameFlow.State == TTGameFlow.GameState.Menu;
		}
		
		protected int GetStatValueInRun(string statId)
		{
			return statisticsManager.GetStatValueInRun(statId);
		}
		
		protected int GetStatValueInRow(string statId)
		{
			return statisticsManager.GetStatValueInRow(statId);
		}
		
		protected int GetStatValueTotal(string statId)
		{
			return statisticsManager.GetStatValueTotal(statId);
		}
		
		protected int GetStatMaxInRun(string statId)
		{
			return statisticsManager.GetStatMaxInRun(statId);
		}
		
		protected int GetStatMaxInRow(string statId)
		{
			return statisticsManager.GetStatMaxInRow(statId);
		}
		
		/// <summary>
		/// Counts only in Play state. Adding to the "Score" stat can trigger achievements before
		/// listeners hear of the update.
		/// </summary>
		protected void GiveScore(int value = 1)
		{
			if(IsPlaying())
			{
                statisticsManager.CountStat("Score", value);
				OnScoreUpdated();
			}
		}

        protected void PlaySound(string soundId)
        {
            audioManager.DoPlaySFX(soundId);
        }

        protected void PlayMusic(string soundId, float volume = 1)
        {

        }

        protected void PlaySound(SoundId soundId)
        {
            audioManager.DoPlaySFX(soundId);
        }

        protected void PlayMusic(SoundId soundId, float volume = 1)
        {
        }

        protected void StopSound(SoundId soundId)
        {
            audioManager.DoStopSFX(soundId);
        }
	}
}
