using System;
using UnityEngine;

namespace ObroVik
{
	/// <summary>
	/// Turns the screen touch (mouse button 0) and the back button (Escape) into static events.
	/// Each event starts with an empty handler, so it can be raised with no subscribers.
	/// </summary>
	public class InputListener : MonoBehaviour
	{
		public static event Action<Vector3> TouchScreen = delegate { };
		public static event Action<Vector3> HoldScreen = delegate { };
		public static event Action<Vector3> ReleaseScreen = delegate { };
		public static event Action EscapePressed = delegate { };

		bool isTouching;
		bool ignoreTouch;

		/// <summary>
		/// The touch in progress was a button tap: it raises no more hold or release events. With
		/// no touch in progress this does nothing.
		/// </summary>
		public void ButtonWasTapped()
		{
			ignoreTouch = isTouching;
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				EscapePressed();
			}

			Vector3 position = Input.mousePosition;

			if (Input.GetMouseButtonDown(0))
			{
				isTouching = true;
				ignoreTouch = false;
				TouchScreen(position);
			}
			else if (Input.GetMouseButton(0))
			{
				if (!ignoreTouch)
				{
					HoldScreen(position);
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				isTouching = false;
				if (!ignoreTouch)
				{
					ReleaseScreen(position);
				}
				ignoreTouch = false;
			}
		}
	}
}
