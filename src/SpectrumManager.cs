/*
 * Runs a row of spectrum bars: Start builds enough SpectrumLine copies to fill spectrumWidth,
 * centered on the manager. Update refreshes bar heights on a wall-clock timer and, while playing,
 * shifts the row by a fraction of camera movement for parallax. Outside light mode, an indication
 * request makes the next refresh drive every bar to full or middle height and speeds refreshes to
 * 0.02 s for the quick-round count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik {
	public class SpectrumManager : TTBehaviour {

		public Transform cameraTransform;

		Vector3 startPosition;


		public GameObject spectrumLinePrefab;
		bool perfectIndicationRequired;
		bool normalIndicationRequired;

		int activeLines = 20;
		float lineInterval = 2f;

		int lastIndex;
		float firstPositionX;
		float nextXForLineReposition;

		List<SpectrumLine> lines = new List<SpectrumLine>();

		SpectrumLine firstLine;

		int numTiles = 1;
		public float spectrumWidth = 40f;
		public float paralaxSpeed = 0.5f;
		float prevCameraX;
		float paralaxOffset;
		float paralaxIntervalReset;

		public GameObject bgNormalGO;
		public GameObject bgComboGO;

		bool lightMode;
		float basicSpectrumDelay = 0.1f;
		float lightSpectrumDelay = 0.2f;
		DateTime nextChangeTime;
		int remainingQuickRounds;

		public void SetLightMode() {
			lightMode = true;
		}


		void Start() {

			startPosition = transform.position;
			nextChangeTime = DateTime.Now;

			// Spacing is the prefab's x scale: with width 40 and spacing 2, 20 lines are made and
			// the first sits at -20.
			lineInterval = spectrumLinePrefab.GetComponent<SpectrumLine>().Width;
			numTiles = spectrumLinePrefab.GetComponent<SpectrumLine>().NumTiles + 1;

			activeLines = (int)(spectrumWidth / lineInterval);
			firstPositionX = lineInterval * activeLines * -0.5f;

			for (int i = 1; (i < activeLines + 1); i++) {
				CreateAndPlaceSpectrumLine();
			}

			perfectIndicationRequired = false;
			normalIndicationRequired = false;

			// lines.First throws if spectrumWidth is less than one line width, because no lines
			// are then made.
			firstLine = lines.First();
			InitPositions();

			SetLineValues();

			paralaxIntervalReset = lineInterval * 5;
			prevCameraX = cameraTransform.position.x;
			Debug.Log("Paralax: speed=" + paralaxSpeed + " reset=" + paralaxIntervalReset + " lineInterval=" + lineInterval);



		}



		public void CreateAndPlaceSpectrumLine() {

			lastIndex++;

			GameObject go = Instantiate(spectrumLinePrefab, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(transform, false);
			SpectrumLine spectrumLine = go.GetComponent<SpectrumLine>();

			spectrumLine.Initialize(lastIndex);
			lines.Add(spectrumLine);
		}

		public void InitPositions() {

			// Positions step by lineInterval from firstPositionX, so 20 lines at spacing 2 span
			// -20 to 18.
			lastIndex = activeLines;

			int counter = 0;
			foreach (SpectrumLine line in lines) {
				float distanceX = firstPositionX + counter * lineInterval;
				line.Reposition(distanceX);
				counter++;

			}
		}

		void Update() {

			// DateTime.Now makes refresh pacing ignore Time.timeScale and keep running when not
			// playing.
			if (DateTime.Now >= nextChangeTime) {
				SetLineValues();

				float delay = lightMode ? lightSpectrumDelay : basicSpectrumDelay;

				if (remainingQuickRounds > 0) {
					delay = 0.02f;
					remainingQuickRounds--;
				}

				nextChangeTime = DateTime.Now.AddSeconds(delay);
				// Clearing the flags here means a request applies only to the next refresh.
				perfectIndicationRequired = false;
				normalIndicationRequired = false;
			}

			if (!IsPlaying()) {
				return;
			}

			// Repositining on X axis while camera moves

			if (cameraTransform.position.x != prevCameraX) {

				float diff = cameraTransform.position.x - prevCameraX;
				float delta = diff * paralaxSpeed;

				paralaxOffset += delta;

				Vector3 position = transform.position;

				// Once the accumulated offset reaches paralaxIntervalReset (five line widths), the
				// row jumps ahead by that amount as well: with speed 0.5 and spacing 2 the reset
				// is 10, so after the camera travels 20 the row has moved 10 plus an extra 10.
				if (paralaxOffset >= paralaxIntervalReset) {
					position.x += delta;
					position.x += paralaxIntervalReset;
					paralaxOffset -= paralaxIntervalReset;
				} else {
					position.x += delta;
				}

				transform.position = position;
			}

			prevCameraX = cameraTransform.position.x;
		}

		void SetLineValues() {

			if (perfectIndicationRequired) {
				foreach (SpectrumLine line in lines) {
					line.SetMaxValue();
				}
				remainingQuickRounds = firstLine.PerfectIndicationQuickRounds;
			} else if (normalIndicationRequired) {
				foreach (SpectrumLine line in lines) {
					line.SetCenterValue();
				}
				remainingQuickRounds = firstLine.NormalIndicationQuickRounds;
			} else {
				foreach (SpectrumLine line in lines) {
					line.SetRandomValue();
				}
			}
		}

		public override void OnRunEnter() {

			// Clears any pending fast rounds, refreshes at once, and re-bases prevCameraX so
			// camera movement before the run is not applied as parallax.
			remainingQuickRounds = 0;
			SetLineValues();
			paralaxOffset = 0;
			prevCameraX = cameraTransform.position.x;
		}

		public override void OnRunExit() {
			transform.position = startPosition;
		}

		public void SetComboMode(bool isCombo) {

			foreach (SpectrumLine line in lines) {
				line.SetComboMode(isCombo);
			}

			if (bgNormalGO != null) {
				bgNormalGO.SetActive(!isCombo);
			}

			if (bgComboGO != null) {
				bgComboGO.SetActive(isCombo);
			}
		}

		public void RequirePerfectIndication() {
			if (!lightMode) {
				perfectIndicationRequired = true;
			}
		}

		public void RequireNormalIndication() {
			if (!lightMode) {
				normalIndicationRequired = true;
			}
		}
	}
}
