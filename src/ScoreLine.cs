/*
 * A horizontal score line that awards its score the first time the ball enters its trigger during
 * play, then stays lit until TurnOff. Its look is one of four child objects picked by the combo
 * and on flags. Initialize places, scales and labels it from its index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik {
	public class ScoreLine : TTBehaviour {

		public string id;
		public int index = 1;
		public int score = 1;

		public Text scoreText;

		public GameObject normalOnGO;
		public GameObject normalOffGO;

		public GameObject comboOnGO;
		public GameObject comboOffGO;

		public Color noramlFontColor;
		public Color comboFontColor;

		ScoreLineManager manager;

		bool isCombo;
		bool isOn;

		public void Initialize(int _index, ScoreLineManager _manager, int _score, float height) {

			index = _index;
			id = "ScoreLine" + index;
			gameObject.name = id;
			manager = _manager;
			score = _score;
			scoreText.text = score.ToString();


			Vector3 position = transform.localPosition;
			position.y = height;
			transform.localPosition = position;

			// Lines grow by 10% per index: index 0 has scale 1, index 5 has 1.5.
			float scaleFactor = 1 + index * 0.1f;
			transform.localScale = new Vector2(scaleFactor, scaleFactor);

			// The numbers on the right side do not look well when going to 4 digits

			Vector3 numPosition = scoreText.transform.localPosition;
			// The number moves left one unit per index, e.g. by 3 for index 3.
			numPosition.x -= 1f * index;
			scoreText.transform.localPosition = numPosition;
		}

		public void SetState(bool _isCombo, bool _isOn) {

			isCombo = _isCombo;
			isOn = _isOn;

			normalOnGO.SetActive(!isCombo && isOn);
			normalOffGO.SetActive(!isCombo && !isOn);
			comboOnGO.SetActive(isCombo && isOn);
			comboOffGO.SetActive(isCombo && !isOn);

			scoreText.color = isCombo ? comboFontColor : noramlFontColor;
		}

		void OnTriggerEnter2D(Collider2D col) {

			if (!IsPlaying()) {
				return;
			}

			if (col.gameObject.tag != "Ball") {
				return;
			}

			// Only an entry while the line is off scores; later entries do nothing until TurnOff.
			// gameFlow keeps the highest index reached in the run.
			if (!isOn) {
				SetState(isCombo, true);
				GiveScore(score);
				PlaySound(SoundId.score_line);
				if (gameFlow.runMaxScoreLineIndex < index) {
					gameFlow.runMaxScoreLineIndex = index;
				}
				if (score == 512) {
					statisticsManager.CountStat("Line512Reached", 1);
				}
			}
		}

		public void TurnOff() {
			if (isOn) {
				SetState(isCombo, false);
			}
		}

		public void SetComboMode(bool _isCombo) {
			if (isCombo != _isCombo) {
				SetState(_isCombo, isOn);
			}
		}
	}
}
