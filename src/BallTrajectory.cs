using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Samples the ball's flight from its launch until it comes back down to the launch height and
	/// shows a dot at each sample. In the tutorial it tells when the platform has reached the
	/// landing point.
	/// </summary>
	public class BallTrajectory : TTBehaviour
	{
		public const int MaxPoints = 51;

		public BallController2 ball;
		public Tutorial tutorial;
		/// <summary>
		/// Flight time between two samples, in game seconds.
		/// </summary>
		public float timeStep = 0.05f;

		[System.NonSerialized]
		public Vector3[] positionsHit = new Vector3[0];

		Vector2 finalVelocity;
		Transform dotsParent;
		List<GameObject> dots = new List<GameObject>();
		bool isShown;
		bool platformInPositionSent;

		/// <summary>
		/// Samples the flight from the ball's position and velocity under gravity x gravityScale.
		/// The last point lies at the launch height, unless the MaxPoints points end before it.
		/// </summary>
		public void UpdateTrajectory()
		{
			Vector3 start = ball.transform.position;
			Vector2 velocity = ball.rb.velocity;
			Vector2 gravity = Physics2D.gravity * ball.rb.gravityScale;

			// Back at the launch height after 2 * vy / -g; no flight when not rising.
			float landTime = (velocity.y > 0 && gravity.y < 0) ? -2f * velocity.y / gravity.y : 0f;
			int count = Mathf.Clamp(Mathf.CeilToInt(landTime / timeStep) + 1, 2, MaxPoints);

			positionsHit = new Vector3[count];
			float t = 0;
			for (int i = 0; i < count; i++)
			{
				t = Mathf.Min(i * timeStep, landTime);
				Vector2 offset = velocity * t + 0.5f * gravity * t * t;
				positionsHit[i] = start + new Vector3(offset.x, offset.y, 0);
			}
			finalVelocity = velocity + gravity * t;

			ShowDots();
			isShown = true;
			platformInPositionSent = false;
		}

		public Vector3[] GetTrajectory()
		{
			return positionsHit;
		}

		/// <summary>
		/// The velocity at the last point.
		/// </summary>
		public Vector2 GetFinalV()
		{
			return finalVelocity;
		}

		public void HideTrajectory()
		{
			foreach (GameObject dot in dots)
			{
				dot.SetActive(false);
			}
			isShown = false;
		}

		public void EraseTrajectory(int index)
		{
			if (index >= 0 && index < dots.Count)
			{
				dots[index].SetActive(false);
			}
		}

		void ShowDots()
		{
			// The dots live under their own root object, so they stay put while the ball moves.
			if (dotsParent == null)
			{
				dotsParent = new GameObject("TrajectoryDots").transform;
			}
			while (dots.Count < positionsHit.Length)
			{
				GameObject dot = new GameObject("Dot" + dots.Count);
				dot.transform.SetParent(dotsParent, false);
				dots.Add(dot);
			}
			for (int i = 0; i < dots.Count; i++)
			{
				dots[i].SetActive(i < positionsHit.Length);
				if (i < positionsHit.Length)
				{
					dots[i].transform.position = positionsHit[i];
				}
			}
		}

		void Update()
		{
			// Once per shown route: the platform has arrived under the landing point.
			if (!isShown || platformInPositionSent || !Tutorial.IsActive || positionsHit.Length == 0)
			{
				return;
			}
			if (platformController.transform.position.x >= positionsHit[positionsHit.Length - 1].x)
			{
				platformInPositionSent = true;
				tutorial.PlatformInPosition();
			}
		}

		public override void OnRunExit()
		{
			HideTrajectory();
		}
	}
}
