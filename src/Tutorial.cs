/*
 * Runs the in-game tutorial as a step machine that the ball, platform, touch input and a UI
 * blocker advance through calls, showing and hiding hint panels per step. The step and active flag
 * are static, so other components read them through CurrentStep and IsActive. The Is... queries
 * return false while inactive and otherwise test the step. A run enters at Fall1 unless the
 * tutorial is already After. Attach, detach, touch and platform calls then cycle through the up
 * and down steps. StartFinalStep chains Invoke delays through a catch prompt and a blocker click
 * to CompleteTutorial.
 */
using UnityEngine;
using ObroVik;

namespace ObroVik
{
	public class Tutorial : TTBehaviour
	{

		public enum Step
		{
			Inactive,
			Fall1,
			Attached,
			Up1NoMove,
			Up1Move,
			Up1NoMove2,
			DownMove,
			DownNoMove,
			DownWait,
			FinalBouncePrePromptDelay,
			CatchPromptIgnoreTouch,
			CatchPromptAllowTouch,
			CatchPromptDelayAfterTouch,
			Up2Move,
			Complete,
		}

		/// <summary>
		/// Static, so GameSpeedManager and others read the same step through CurrentStep without
		/// holding a reference.
		/// </summary>
		static Step step = Step.Inactive;

		/// <summary>
		/// Counts detaches in the current run; it is reset on run enter and compared against
		/// tutorialBounceRounds.
		/// </summary>
		private int bounceCount = 0;

		private static bool isTutorialActive;

		public PlatformController2 platform;
		public BallController2 ball;
		public GameObject step1Hud;
		public GameObject step2Hud;
		public GameObject step3Hud;
		public GameObject step4Hud;
		public GameObject step4TapText;

		public GameObject hintBG;

		public float decelerateStopX;

		PSDKWrapper psdk;

		bool hideBanner;

		public static Step CurrentStep
		{
			get { return step; }
		}

		public static bool IsActive
		{
			get { return isTutorialActive; }
		}

		public bool IsTutorialIgnoreExtraCollision()
		{
			if(!isTutorialActive) { return false; }

			if(step == Step.Up1NoMove || step == Step.Up1Move || step == Step.Up1NoMove2 || step == Step.Attached ) { return true; }

			return false;
		}

		public bool IsTutorialFixBallSpeed()
		{
			if(!isTutorialActive) { return false; }

			if(step == Step.Up1NoMove || step == Step.Up1Move || step == Step.Up1NoMove2 || step == Step.DownMove || step == Step.DownNoMove ) { return true; }

			return false;
		}

		public bool IsTutorialIgnoreTouch()
		{
			if(!isTutorialActive) { return false; }

			// Touch is ignored through both catch-prompt steps; the prompt advances only through
			// CatchTheBallBlockerClicked.
			if(step == Step.Inactive || step == Step.Fall1 || step == Step.Attached || step == Step.DownWait || step == Step.CatchPromptIgnoreTouch || step == Step.CatchPromptAllowTouch) { return true; }

			return false;
		}

		public bool IsTutorialStopIgnoreTouch()
		{
			if(!isTutorialActive) { return false; }

			if(step == Step.Up1NoMove) { return true; }

			return false;
		}

		public bool IsDetachDelayed()
		{
			if(!isTutorialActive) { return false; }

			// With tutorialBounceRounds 2, this holds only while attached after the second detach
			// has been counted.
			if(step == Step.Attached && bounceCount == dataHolder.generalData.tutorialBounceRounds) { return true; }

			return false;
		}

		public bool IsDetachFinal()
		{
			if(!isTutorialActive) { return false; }

			if(step == Step.Attached && bounceCount == dataHolder.generalData.tutorialBounceRounds) { return true; }

			return false;	
		}

		public bool IsTutorialDecelerate()
		{
			if(!isTutorialActive) { return false; }

			if(step == Step.DownWait) { return true; }

			return false;		
		}

		void Start()
		{
			step1Hud.SetActive(false);
			step2Hud.SetActive(false);
			step3Hud.SetActive(false);
			step4Hud.SetActive(false);
			step4TapText.SetActive(false);
			hintBG.SetActive(false);

			psdk = Singleton<PSDKWrapper>.Instance;
		}

		public override void OnRunEnter()
		{
			Debug.Log("====== TUTORIAL ACTIVE? gameFlow.Tutorial_State=" + gameFlow.Tutorial_State);
		
			// Any state other than After, such as Repeat, starts the tutorial; OnRunExit turns
			// Repeat back into After.
			if(gameFlow.Tutorial_State != TTGameFlow.TutorialState.After)
			{
				isTutorialActive = true;
				step = Step.Fall1;
				bounceCount = 0;

				psdk.HideBanner();
				// Remembers that the banner was hidden, so resume and continue hide it again and
				// exit shows it.
				hideBanner = true;

				psdk.LogDDNATutorialStep(1, "Start");
			}
		}

		public void BallAttach()
		{
			if(!isTutorialActive) { return; }

			if(step == Step.Fall1)
			{
				step = Step.Attached;
			}

			// A Fall1 attach has just become Attached and does not match here, so each call moves
			// at most one step.
			if(step == Step.DownWait)
			{
				step = Step.Attached;
				step3Hud.SetActive(false);
				hintBG.SetActive(false);
			}
		}

		void CompleteTutorial()
		{
			Debug.Log("--- CompleteTutorial");

			gameFlow.RunState = TTGameFlow.IngameState.Normal;
			gameFlow.Tutorial_State = TTGameFlow.TutorialState.After;
			step = Step.Complete;
			isTutorialActive = false;

			TTPlayerPrefs.SetBool("TutorialCompleted", true);
			psdk.LogDDNATutorialStep(6, "Complete");

			int tutorialCount = TTPlayerPrefs.GetInt("TutorialCount", 0);
			tutorialCount++;
			TTPlayerPrefs.SetInt("TutorialCount", tutorialCount);
		}

		public bool BallDetach()
		{
			if(!isTutorialActive) { return false; }

			bounceCount++;
		
			Debug.Log("=== BallDetach bounceCount=" + bounceCount);
		
			// if done with bounces, go back to bounce like normal
			if(bounceCount > dataHolder.generalData.tutorialBounceRounds) { return false; }

			// With rounds set to 2, detaches 1 and 2 advance from Attached and return true,
			// logging step 2 and then step 4; the third detach returns false.
			if(step == Step.Attached)
			{
				step = Step.Up1NoMove;
				step1Hud.gameObject.SetActive(true);
				hintBG.SetActive(true);

				if(bounceCount == 1)
				{
					psdk.LogDDNATutorialStep(2, "Hold1");
				}
				else
				{
					psdk.LogDDNATutorialStep(4, "Hold2");
				}
			}

			return true;
		}

		public void StartFinalStep()
		{
			Debug.Log("--- StartFinalStep");
		
			if(!isTutorialActive) { return; }

			step = Step.FinalBouncePrePromptDelay;

			// The delay is multiplied by the grace TimeScale, so at 0.5 the prompt comes 0.1
			// seconds of Invoke time later.
			Invoke("FinalStep_DelayedPrompt", 0.2f * gameSpeedManager.TimeScale);
		}

		void FinalStep_DelayedPrompt()
		{
			Debug.Log("--- StartFinalStep");

			step = Step.CatchPromptIgnoreTouch;

			ball.TutorialPauseFinalBounce();

			step3Hud.gameObject.SetActive(false);
			step4TapText.gameObject.SetActive(false);
			step4Hud.gameObject.SetActive(true);
			hintBG.SetActive(true);

			// Touch stays blocked for tutorialAttachGameSpeed times 0.5 before the tap text shows
			// and touch is allowed.
			Invoke("FinalStep_AllowComplete", dataHolder.generalData.tutorialAttachGameSpeed * 0.5f);
		}

		void FinalStep_AllowComplete()
		{
			Debug.Log("--- FinalStep_AllowComplete");

			step4TapText.gameObject.SetActive(true);

			step = Step.CatchPromptAllowTouch;
		}

		public void TouchStarted()
		{
			if(!isTutorialActive) { return; }

			if(step == Step.Up1NoMove)
			{
				step = Step.Up1Move;
				step1Hud.gameObject.SetActive(false);
				hintBG.SetActive(false);
			}

			// Up1NoMove has just become Up1Move above, so this matches only when the call began in
			// Up1NoMove2.
			if(step == Step.Up1NoMove2)
			{
				step = Step.Up1Move;
				step2Hud.gameObject.SetActive(false);
				hintBG.SetActive(false);
			}
		}

		public void TouchStopped()
		{
			if(!isTutorialActive) { return; }

			if(step == Step.Up1Move)
			{
				step = Step.Up1NoMove2;
				step2Hud.gameObject.SetActive(true);
				hintBG.SetActive(true);
			}
		}

		public void PlatformInPosition()
		{
			if(!isTutorialActive) { return; }

			// Up1NoMove is not listed, so the platform reaching position before the first touch
			// does not advance the step.
			if(step == Step.DownMove || step == Step.Up1Move || step == Step.Up1NoMove2 || step == Step.Up2Move)
			{
				step = Step.DownWait;
				step1Hud.gameObject.SetActive(false);
				step2Hud.gameObject.SetActive(false);
				step3Hud.gameObject.SetActive(true);
				hintBG.SetActive(true);

				if(bounceCount == 1)
				{
					psdk.LogDDNATutorialStep(3, "Release1");
				}
				else
				{
					psdk.LogDDNATutorialStep(5, "Release2");
				}
			}
		}

		public void CatchTheBallBlockerClicked()
		{
			Debug.Log("--- CatchTheBallBlockerClicked");

			if(!isTutorialActive) { return; }

			if(step != Step.CatchPromptAllowTouch) { return; }

			// Leaving CatchPromptAllowTouch makes repeat clicks during the delay return early.
			step = Step.CatchPromptDelayAfterTouch;

			Invoke("CatchTheBallBlockerClicked_Step2", 0.5f * Time.timeScale);
		}

		void CatchTheBallBlockerClicked_Step2()
		{
			Debug.Log("--- CatchTheBallBlockerClicked_Step2");

			step = Step.Up2Move;
			step4Hud.SetActive(false);
			hintBG.SetActive(false);

			// The ball resumes before CompleteTutorial clears the active flag and persists
			// completion and the run count.
			ball.TutorialResumeFinalBounce();

			CompleteTutorial();
		}

		public override void OnRunContinue()
		{
			if(hideBanner)
			{
				psdk.HideBanner();
			}
		}

		public override void OnRunResume()
		{
			if(hideBanner)
			{
				psdk.HideBanner();
			}
		}

		public override void OnRunExit()
		{
			if(hideBanner)
			{
				psdk.ShowBanner();
			}
			hideBanner = false;

			// A delayed prompt or completion still pending belongs to the run that ends here.
			CancelInvoke();
			isTutorialActive = false;

			step1Hud.gameObject.SetActive(false);
			step2Hud.gameObject.SetActive(false);
			step3Hud.gameObject.SetActive(false);
			step4Hud.gameObject.SetActive(false);
			step4TapText.SetActive(false);
			hintBG.SetActive(false);

			// Complete survives the exit so CurrentStep still reports it after the run; any
			// unfinished step resets to Inactive.
			if(step != Step.Complete)
			{
				step = Step.Inactive;
			}

			if(gameFlow.Tutorial_State == TTGameFlow.TutorialState.Repeat)
			{
				gameFlow.Tutorial_State = TTGameFlow.TutorialState.After;
			}
		}
	}
}
