/*
 * Header only groups these fields in the Unity inspector. For TTDebugManager, DebugText replaces a
 * row's label, DebugHint adds a hint text and DebugHide leaves the field without a row. After the
 * debug panel starts, a value saved from it in PlayerPrefs replaces the asset's value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Game tuning, loaded from Resources/Data/GeneralData. Every public field not marked DebugHide
	/// is a row of the debug panel. Distances are world units, speeds units per second.
	/// </summary>
	public class ScriptableGeneralData : ScriptableObject
	{
		[Header("Game")]
		public float gameSpeed = 1f;
		/// <summary>
		/// The hint is added as a Hint child between the label and the input of this field's debug
		/// row.
		/// </summary>
		[DebugHint("time scale while the ball rests on the platform")]
		public float attachGameSpeed = 0.7f;
		public float tutorialAttachGameSpeed = 0.5f;
		public float ftueGraceGameSpeed = 0.6f;
		public float ftueGraceGameSpeedIncrease = 0.1f;
		/// <summary>
		/// The debug row is labelled God mode instead of godMode and, being a bool, gets a toggle.
		/// </summary>
		[DebugText("God mode")]
		public bool godMode = false;
		public bool showBG = true;
		public int tutorialBounceRounds = 2;
		/// <summary>
		/// With no row, SetParam finds no param for this curve, logs a warning and leaves it at the
		/// asset's value.
		/// </summary>
		[DebugHide]
		public AnimationCurve tutorialBallSpeed = new AnimationCurve(new Keyframe(0, 2f), new Keyframe(1, 8f));

		[Header("Ball")]
		public float ballGravityScale = 2f;
		/// <summary>
		/// A Vector2 row has two inputs; ending an edit in either one saves both joined as x_y, for
		/// example 0_-2.
		/// </summary>
		public Vector2 ballStartVelocity = new Vector2(0, -2f);
		public FloatRange vyNormalBounce = new FloatRange(17f, 20f);
		public FloatRange vyPerfectBounce = new FloatRange(19f, 23f);
		[DebugHint("x speed from the left to the right end of the centre")]
		public FloatRange xVelocityRange = new FloatRange(-1f, 5f);
		[DebugHint("y speed added from an edge to a centre hit")]
		public FloatRange yVelocityAdd = new FloatRange(0f, 3f);
		public float yVelocityDec = 2f;
		public float maxPlatformSpeedAddition = 2f;
		public float maxTrailTime = 0.2f;
		public float maxPerfectTrailTime = 0.4f;

		[Header("Platform")]
		public float platformMaxSpeed = 6f;
		public float platformTutorialMaxSpeed = 4f;
		public float platformTimeToMaxSpeed = 0.3f;
		public float platformTimeToMinSpeed = 0.3f;
		public bool platformDecelerates = true;
		public float platformMaxAngle = 10f;
		public float platformCenterWidth = 2f;
		public FloatRange platformSideWidth = new FloatRange(0.8f, 1.5f);
		public float platformSizeY = 1f;
		public float sideBreakSize = 0.4f;
		public float sidesHealSize = 0.2f;
		public int perfectBouncesBeforeHeal = 3;
		public bool useSidesShrink = true;
		public float shrinkDelaySeconds = 20f;
		public float shrinkDurationSeconds = 60f;

		/// <summary>
		/// A list gets no debug row either, so it is changed only in the asset.
		/// </summary>
		[Header("Score")]
		[DebugHide]
		public List<int> scoreLineValues = new List<int> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 };
		public float scoreLinesOffset = 8.8f;
		public float scoreLineInterval = 0.45f;
		public float scoreLineIntervalIncrement = 0.02f;
		public int perfectBouncesForCombo = 3;
		public int comboScoreFactor = 10;

		[Header("Revive")]
		public int allowedRevives = 1;
		[DebugHint("bounces after the first of a run, counted over all runs")]
		public int graceBounces = 2;
		public int reviveMinScoreRequirement = 10;
		[DebugHint("percent of the best run score")]
		public float reviveBestScorePercentageRequirement = 30f;
	}
}
