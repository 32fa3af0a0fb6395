/*
 * Shows the logo and play button in the menu with the hint hidden; on run start the logo hides and
 * the play button stays only while no tutorial is active.
 */
using UnityEngine;

namespace ObroVik {
	public class Logo : TTBehaviour {

		public GameObject logo;
		public GameObject playGameButton;
		public GameObject hint;

		// Use this for initialization
		public void Start () {
			playGameButton.SetActive(true);
			logo.SetActive(true);
			hint.SetActive(false);
		}

		public override void OnRunEnter() {
			logo.SetActive(false);
			playGameButton.SetActive(!Tutorial.IsActive);
			hint.SetActive(false);
		}

		public override void OnRunExit() {
		}

		public void ReactivateInMenu() {
			playGameButton.SetActive(true);
			logo.SetActive(true);
			hint.SetActive(false);
		}
	}
}
