/*
 * Creates one ScoreLine per entry in the configured scoreLineValues, stacked upward with gaps that
 * widen by a fixed increment. During play it keeps the group under the camera horizontally. Lines
 * stay hidden until a run starts and are hidden again when it ends, reset to normal and off both
 * times.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik {
	public class ScoreLineManager : TTBehaviour {

		public Transform cameraTransform;
		public GameObject scoreLinePrefab;

		int nextPlaceIndex;
		float interval;
		float intervalIncrement;
		float lineHeight;

		List<ScoreLine> lines = new List<ScoreLine>();

		void Start() {

			nextPlaceIndex = 0;
			interval = dataHolder.generalData.scoreLineInterval;
			intervalIncrement = dataHolder.generalData.scoreLineIntervalIncrement;
			lineHeight = dataHolder.generalData.scoreLinesOffset;

			// nextPlaceIndex is also the index into scoreLineValues, so this loop runs once per
			// entry.
			for (int i = 0; (i < dataHolder.generalData.scoreLineValues.Count); i++) {
				CreateAndPlaceScoreLine();
			}
		}

		void CreateAndPlaceScoreLine() {

			GameObject go = Instantiate(scoreLinePrefab, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(transform, false);
			ScoreLine newScoreLine = go.GetComponent<ScoreLine>();

			// Each height is a running total: with offset 2, interval 3 and increment 1, lines sit
			// at 2, 5, 9 and 14.
			int score = dataHolder.generalData.scoreLineValues[nextPlaceIndex];
			newScoreLine.Initialize(nextPlaceIndex, this, score, lineHeight);
			lineHeight += interval;
			interval += intervalIncrement;
			
			lines.Add(newScoreLine);

			go.SetActive(false);

			nextPlaceIndex++;
		}

		void Update() {

			if (!IsPlaying()) {
				return;
			}

			Vector3 position = transform.position;
			position.x = cameraTransform.position.x;
			transform.position = position;
		}

		public override void OnRunEnter() {
			foreach (ScoreLine scoreline in lines) {
				scoreline.SetState(false, false);
				scoreline.gameObject.SetActive(true);
			}
		}

		public override void OnRunExit() {
			foreach (ScoreLine scoreline in lines) {
				scoreline.SetState(false, false);
				scoreline.gameObject.SetActive(false);
			}
		}

		public void TurnLinesOff() {

			foreach (ScoreLine scoreline in lines) {
				scoreline.TurnOff();
			}
		}

		public void SetComboMode(bool isOn) {
			
			foreach (ScoreLine scoreline in lines) {
				scoreline.SetComboMode(isOn);
			}
		}
	}
}
