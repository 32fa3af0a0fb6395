/*
 * Colors its child sprite with normalColor or comboColor; Start looks up tileSR, replacing any
 * assigned value.
 */
using UnityEngine;

namespace ObroVik {
	public class SpectrumTile : MonoBehaviour {

		public Color normalColor;
		public Color comboColor;
		public SpriteRenderer tileSR;

		bool isCombo;

		void Start() {
			tileSR = GetComponentInChildren<SpriteRenderer>();
		}

		public void SetComboMode(bool isCombo) {
			tileSR.color = isCombo ? comboColor : normalColor;
		}
	}
}
