/*
 * Only stores a Vector2 viewport position; it has no behavior of its own.
 */
using UnityEngine;

namespace ObroVik {
	public class ViewportPosition : MonoBehaviour {

		public Vector2 viewportPosition = Vector2.zero;
	}
}
