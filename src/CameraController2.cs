using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Keeps the main camera over the platform on x during play and goes back to its start when the
	/// run ends.
	/// </summary>
	public class CameraController2 : TTBehaviour
	{
		Vector3 startPosition;
		float offsetX;
		float speed;

		/// <summary>
		/// Horizontal speed in units per game second, 0 outside play.
		/// </summary>
		public float Speed
		{
			get { return speed; }
		}

		void Start()
		{
			startPosition = transform.position;
			offsetX = startPosition.x - platformController.transform.position.x;
		}

		void LateUpdate()
		{
			if (!IsPlaying())
			{
				speed = 0;
				return;
			}

			Vector3 position = transform.position;
			float newX = platformController.transform.position.x + offsetX;
			speed = Time.deltaTime > 0 ? (newX - position.x) / Time.deltaTime : 0;
			position.x = newX;
			transform.position = position;
		}

		public override void OnRunExit()
		{
			transform.position = startPosition;
			speed = 0;
		}
	}
}
