using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Restarts the ball's hit and jump effects and switches the time scale: slower while the ball
	/// rests on the platform, back to normal at the jump.
	/// </summary>
	public class BallVisualEffects : TTBehaviour
	{
		public GameObject normalHitEffect;
		public GameObject perfectHitEffect;
		public GameObject jumpEffect;

		public void OnHitEffects(bool isPerfect)
		{
			Restart(isPerfect ? perfectHitEffect : normalHitEffect);
			gameSpeedManager.SetAttachTimeScale();
		}

		public void OnJumpEffects()
		{
			Restart(jumpEffect);
			gameSpeedManager.SetNormalTimeScale();
		}

		/// <summary>
		/// Toggling off then on restarts an effect even while it still plays.
		/// </summary>
		void Restart(GameObject effect)
		{
			if (effect != null)
			{
				effect.SetActive(false);
				effect.SetActive(true);
			}
		}
	}
}
