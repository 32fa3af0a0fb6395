/*
 * Keeps a shadow image under a platform made of left, center and right parts. While playing, its
 * width follows the sum of the three parts' x scales and its rotation follows the platform's z
 * angle, and FixedUpdate moves its x to the platform's. The state captured in Start is restored
 * when a run starts or ends.
 */
using UnityEngine;

namespace ObroVik {
	public class PlatformShadow : TTBehaviour {

		public Transform platformTransform;
		public Transform centerTransform;
		public Transform leftTransform;
		public Transform rightTransform;
		public Transform imageTransform;

		Vector3 initialPosition;
		Vector3 initialAngles;
		Vector3 initialScale;

		public void Start() {

			initialPosition = transform.position;
			initialAngles = imageTransform.localEulerAngles;
			Vector3 scale = imageTransform.localScale;
			// Width is the sum of the parts' x scales, e.g. 1 + 3 + 1 gives 5; this becomes
			// initialScale, so ResetShadow restores this width and not the prefab's.
			scale.x = leftTransform.localScale.x + centerTransform.localScale.x + rightTransform.localScale.x;
			imageTransform.localScale = scale;
			initialScale = scale;
		}

		public void Update() {

			if (!IsPlaying()) {
				return;
			}

			UpdateShadow();
		}

		void FixedUpdate() {

			if (!IsPlaying()) {
				return;
			}

			Vector3 position = transform.position;
			// Only x follows the platform; y and z stay where the shadow was placed.
			position.x = platformTransform.position.x;
			transform.position = position;
		}

		void UpdateShadow() {

			Vector3 scale = imageTransform.localScale;
			scale.x = leftTransform.localScale.x + centerTransform.localScale.x + rightTransform.localScale.x;
			imageTransform.localScale = scale;

			Vector3 angles = imageTransform.localEulerAngles;
			angles.y = platformTransform.eulerAngles.z;
			imageTransform.localEulerAngles = angles;
		}

		void ResetShadow() {
			transform.position = initialPosition;
			imageTransform.localEulerAngles = initialAngles;
			imageTransform.localScale = initialScale;
		}

		public override void OnRunEnter() {
			ResetShadow();
		}

		public override void OnRunExit() {
			ResetShadow();
		}

		public override void OnRunLose() {
		}
	}
}
