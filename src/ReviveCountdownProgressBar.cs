using UnityEngine;
using UnityEngine.UI;

namespace ObroVik
{
	/// <summary>
	/// Counts the revive offer down in unscaled time and expires it at zero. The count stops when
	/// the menu leaves the revive offer, for example after a skip or watch tap.
	/// </summary>
	public class ReviveCountdownProgressBar : MonoBehaviour
	{
		public float duration = 5f;
		public Text countText;
		public Transform fillBar;
		public TTHudManager hudManager;

		float remaining;
		bool isCounting;

		public void StartCount()
		{
			if (hudManager == null)
			{
				hudManager = FindObjectOfType<TTHudManager>();
			}
			remaining = duration;
			isCounting = true;
			ShowRemaining();
		}

		public void StopCount()
		{
			isCounting = false;
		}

		void Update()
		{
			if (!isCounting)
			{
				return;
			}

			if (TTBehaviour.gameFlow.menuState != TTGameFlow.MenuState.ReviveCount)
			{
				isCounting = false;
				return;
			}

			remaining = Mathf.Max(0, remaining - Time.unscaledDeltaTime);
			ShowRemaining();

			if (remaining <= 0)
			{
				isCounting = false;
				hudManager.ReviveCountExpired();
			}
		}

		/// <summary>
		/// Whole seconds left, rounded up, and the bar's x scale as the part left.
		/// </summary>
		void ShowRemaining()
		{
			if (countText != null)
			{
				countText.text = Mathf.CeilToInt(remaining).ToString();
			}
			if (fillBar != null)
			{
				Vector3 scale = fillBar.localScale;
				scale.x = duration > 0 ? remaining / duration : 0;
				fillBar.localScale = scale;
			}
		}
	}
}
