/*
 * Makes a menu object pulse by looping scale tweens between breathOut and breathIn while it is
 * enabled, and stops the loop when a run starts. Awake sets the starting scale to breathIn, so the
 * first tween starts from there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik {
	public class BreathInMenu : TTBehaviour {

		public Vector3 breathIn = Vector3.one;
		public Vector3 breathOut = Vector3.one;

		public float breathInTime = 0.5f;
		public float breathOutTime = 0.5f;

		Coroutine breathCoroutine;

		PSDKWrapper psdk;

		public override void Awake() {
			base.Awake();
			transform.localScale = breathIn;
		}

		// Use this for initialization
		public void Start() {
		}

		public void OnEnable() {
			breathCoroutine = StartCoroutine(BreathCoro());
		}

		public IEnumerator BreathCoro() {
			while (true) {
				LeanTween.scale(gameObject, breathOut, breathOutTime);
				// Each wait lasts as long as its tween, so one scale finishes before the next
				// begins.
				yield return new WaitForSeconds(breathOutTime);
				LeanTween.scale(gameObject, breathIn, breathInTime);
				yield return new WaitForSeconds(breathInTime);
			}
		}

		public override void OnRunEnter() {
			StopCoroutine(breathCoroutine);
		}
	}
}
