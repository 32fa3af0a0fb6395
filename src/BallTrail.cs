/*
 * Sets the ball's trail look per bounce. A landing hides the trail and picks a perfect or plain
 * material, gradient, width and length. The next take-off shows the trail again and applies that
 * length one frame later.
 */
using UnityEngine;
using System.Collections;

namespace ObroVik
{
    public class BallTrail : TTBehaviour
    {
        public TrailRenderer trailRenderer;
        public AnimationCurve trailTimeCurve;
        public Material whiteMaterial;
        public Material perfectMaterial;
        public Gradient whiteGradient;
        public Gradient perfectGradient;
        public AnimationCurve whiteWidthCurve;
        public AnimationCurve perfectAnimationCurve;
        /// <summary>
        /// Trail length picked at the last landing, copied to trailTime on take-off and applied by
        /// StartTrailTimeTween.
        /// </summary>
        private float nextTrailTime;
        private float trailTime;

        public override void Awake()
        {
            base.Awake();

            trailRenderer = GetComponent<TrailRenderer>();
            trailRenderer.time = 0;
        }

        /// <summary>
        /// Landing clears and hides the trail, then picks the look for the next jump.
        /// </summary>
        public void BallHitPlatform(bool isPerfectJump)
        {
            trailRenderer.time = 0;
            trailRenderer.enabled = false;
            OnHitEffects(isPerfectJump);
        }

        public void BallLeavePlatform()
        {
            trailTime = nextTrailTime;
            trailRenderer.enabled = true;
            // The trail is enabled with time still 0, so it gets its chosen length only from the
            // next frame.
            StartCoroutine(StartTrailTimeTween());
        }

        public void OnHitEffects(bool isPerfectJump)
        {
            if (isPerfectJump)
            {
                trailRenderer.material = perfectMaterial;
                trailRenderer.colorGradient = perfectGradient;
                trailRenderer.widthCurve = perfectAnimationCurve;
                nextTrailTime = dataHolder.generalData.maxPerfectTrailTime;
            }
            else
            {
                trailRenderer.material = whiteMaterial;
                trailRenderer.colorGradient = whiteGradient;
                trailRenderer.widthCurve = whiteWidthCurve;
                nextTrailTime = dataHolder.generalData.maxTrailTime;
            }
        }

        public IEnumerator StartTrailTimeTween()
        {
            yield return 0;
            trailRenderer.time = trailTime;
        }

        public override void OnRunEnter()
        {
            // A run starts with the perfect trail length and the trail shown.
            trailRenderer.time = dataHolder.generalData.maxPerfectTrailTime;
            trailRenderer.enabled = true;
        }

        public override void OnRunExit()
        {
            trailRenderer.time = 0f;
            trailRenderer.enabled = false;
        }
    }
}
