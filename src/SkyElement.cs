/*
 * Drifts a sky decoration along x in proportion to the camera's speed and wraps it between the
 * xRange bounds. It swaps normal and combo visuals only when supportCombo is set. Run enter and
 * exit restore the position recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik {
	public class SkyElement : TTBehaviour {

		public FloatRange xRange;
		public float xSpeed;
		public bool supportCombo;

		public GameObject normalGO;
		public GameObject comboGO;

		bool isCombo;
		Vector3 initialPosition;
		CameraController2 cam;

		public void SetCamera(CameraController2 _camera) {
			cam = _camera;
		}

		public void Start() {

			if (normalGO != null) {
				normalGO.SetActive(true);
			}

			if (comboGO != null) {
				comboGO.SetActive(false);
			}

			initialPosition = transform.localPosition;
		}

		void Update() {

			if (!IsPlaying() || 
				xSpeed == 0 ||
				cam == null || 
				cam.Speed == 0) {
				return;
			}

			Vector3 position = transform.localPosition;
			// Speed is scaled by 1/100: xSpeed 5 with camera speed 10 moves 0.5 units per second.
			float rate = xSpeed * cam.Speed * 0.01f;
			position.x += rate * Time.deltaTime;

			// Wrapping jumps to the opposite bound and drops any overshoot.
			if ((xSpeed > 0) && (position.x >= xRange.max)) {
				position.x = xRange.min;
			}

			if ((xSpeed < 0) && (position.x <= xRange.min)) {
				position.x = xRange.max;
			}

			transform.localPosition = position;
		}

		public void SetComboMode(bool _isCombo) {

			isCombo = _isCombo;

			if (!supportCombo) {
				return;
			}

			if (normalGO != null) {
				normalGO.SetActive(!isCombo);
			}

			if (comboGO != null) {
				comboGO.SetActive(isCombo);
			}
		}

		public override void OnRunEnter() {
			transform.localPosition = initialPosition;
		}

		public override void OnRunExit() {
			transform.localPosition = initialPosition;
		}
	}
}
