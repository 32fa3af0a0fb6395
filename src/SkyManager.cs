/*
 * Keeps the sky parent under the camera on x while playing, gives each direct child SkyElement the
 * camera controller at Start, and returns to its start position when a run ends.
 */
using UnityEngine;

namespace ObroVik {
	public class SkyManager : TTBehaviour {

		public Transform cameraTransform;

		Vector3 startPosition;
		int lastIndex;
		float firstPositionX;
		float nextXForLineReposition;
		bool landmarksMovedInLastRun = true;


		void Start() {

			startPosition = transform.position;

			// Only direct children are visited; a deeper SkyElement gets no camera, so its Update
			// never moves it.
			foreach (Transform sky in transform) {

				SkyElement element = sky.GetComponent<SkyElement>();

				if (element != null) {
					element.SetCamera(cameraTransform.GetComponent<CameraController2>());
				}
			}
		}

		void Update() {

			if (!IsPlaying()) {
				return;
			}

			// Sky moves with camera

			Vector3 position = transform.position;
			position.x = cameraTransform.position.x;
			transform.position = position;
		}

		public override void OnRunEnter() {
		}

		public override void OnRunExit() {

			transform.position = startPosition;
		}

	}
}
