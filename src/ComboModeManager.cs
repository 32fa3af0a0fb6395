/*
 * Turns a bounce count into combo mode on or off and pushes that state to the score line, floor
 * and spectrum managers, the animator, audio, ripple effects and a bloom pulse. SetCombo is the
 * single entry point, and run enter, exit and lose reset it with a count of zero. The isComboOn
 * flag tells a first entry (Open trigger, audio, bloom, vibration, stat) from a repeat
 * (NumberEffect trigger). It also decides whether leaving plays Close.
 */
using UnityEngine;
using UnityEngine.UI;
using ObroVik;
using UnityStandardAssets.ImageEffects;

namespace ObroVik
{
	public class ComboModeManager : TTBehaviour
	{

		public GameObject comboGO;
		public Text comboText;
		public ScoreLineManager scoreLineManager;
		public FloorManager floorManager;
		public SpectrumManager spectrumManager;
		public Animator animator;
		public GameObject rippleEffects;
		public BloomOptimized bloomEffect;
		public float bloomEffectBrightValue;
		public float bloomEffectNormalValue = 1.5f;
		public float bloomEffectTransitionTime1 = 0.2f;
		public float bloomEffectTransitionTime2 = 0.2f;
		LTDescr bloomEffectTween;
		bool isComboOn;

		public bool IsComboOn
		{
			get { return isComboOn; }
		}

		void Start ()
		{
			isComboOn = false;
			// With isComboOn false this takes the off branch quietly: visuals are switched off
			// without a Close trigger or audio.
			SetCombo(0);
		}

		void Update ()
		{
			
		}

		public override void OnRunEnter()
		{
			SetCombo(0);
		}

		public override void OnRunExit()
		{
			SetCombo(0);
		}

		public override void OnRunLose()
		{
			SetCombo(0);
		}

		public void SetCombo(int bounceCount, bool isPerfect = false, bool ignoreBounceIndication=true)
		{
			// With, say, perfectBouncesForCombo 3 and comboScoreFactor 10, a count of 4 gives 40
			// score and the text "+40", while a count of 2 turns combo off.
			if(bounceCount >= dataHolder.generalData.perfectBouncesForCombo)
			{
				var score = bounceCount*dataHolder.generalData.comboScoreFactor;
				GiveScore(score);
				comboText.text = "+" + score;
				scoreLineManager.SetComboMode(true);
				floorManager.SetComboMode(true);
				spectrumManager.SetComboMode(true);
				if (isComboOn)
				{
					animator.SetTrigger("NumberEffect");
				}
				else 
				{
					animator.SetTrigger("Open");
					audioManager.SetComboOn();	
					TurnBloomEffectOn();
					if(TTUserSettings.VibratesOn)
					{
						Handheld.Vibrate();
					}
					statisticsManager.CountStat("CombosStarted", 1);
				}
				isComboOn = true;
				rippleEffects.SetActive(true);
			}
			else
			{
				scoreLineManager.SetComboMode(false);
				floorManager.SetComboMode(false);
				spectrumManager.SetComboMode(false);
				if (isComboOn)
				{
					TurnBloomEffectOn();
					animator.SetTrigger("Close");
					audioManager.SetComboOff();
				}
				else 
				{

				}
				isComboOn = false;
				rippleEffects.SetActive(false);
			}

			// The default of true skips this block, so resets through SetCombo(0) request no
			// indication.
			if(!ignoreBounceIndication)
			{
				if(isPerfect)
					spectrumManager.RequirePerfectIndication();
				else
					spectrumManager.RequireNormalIndication();
			}
		}

		void UpdateBloomEffectValue(float value)
		{
			bloomEffect.threshold = value;
		}

		void TurnBloomEffectOn()
		{
			// Tweens bloomEffect.threshold from the normal value to the bright value over the
			// first time, then the completion callback tweens it back over the second.
			bloomEffectTween = LeanTween.value( gameObject, UpdateBloomEffectValue, bloomEffectNormalValue ,bloomEffectBrightValue,bloomEffectTransitionTime1).setOnComplete(TurnBloomEffectOff);
		}

		void TurnBloomEffectOff()
		{
			bloomEffectTween = LeanTween.value( gameObject, UpdateBloomEffectValue,bloomEffectBrightValue, bloomEffectNormalValue, bloomEffectTransitionTime2);
		}
	}
}
