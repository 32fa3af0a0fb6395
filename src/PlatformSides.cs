/*
 * Sizes the platform's center and two side bodies through their x scale from generalData. It
 * breaks a piece off one side on an off-center hit and spawns a falling piece there. It heals both
 * sides after enough perfect bounces. During a run, a LeanTween value tween started after a delay
 * lowers currentPlatformSideWidth from the configured max to min, and Update trims both sides down
 * to that cap when useSidesShrink is on. PlatformController2 calls BallHitPlatform when it
 * releases the ball, and the run callbacks resize the platform and pause, resume or cancel the
 * tween.
 */
using System;
using UnityEngine;

namespace ObroVik
{
    public class PlatformSides : TTBehaviour
    {
        public GameObject platformRB;
        public GameObject centerBody;
        public GameObject leftBody;
        public GameObject rightBody;

        public float centerWidth = 2f;
        public float startSideWidth = 2f;
        public float leftSideWidth = 2f;
        public float rightSideWidth = 2f;
        public float dropOffSize = 0.4f;

        public GameObject leftSideFallingPiecePrefab;
        public GameObject rightSideFallingPiecePrefab;

        /// <summary>
        /// Cap on both side widths, fed by the shrink tween; SetUpPlatformSize also uses it as the
        /// full side width.
        /// </summary>
        float currentPlatformSideWidth;
        /// <summary>
        /// Wall-clock time at which the shrink tween may start.
        /// </summary>
        DateTime timeToStartSideShrink;

        /// <summary>
        /// Keeps the tween from being created more than once per run; only OnRunEnter clears it.
        /// </summary>
        bool sideShrinkStarted;
        LTDescr shrinkTween;

        public void Start()
        {
            // Gives the platform its full size before any run begins.
            currentPlatformSideWidth = dataHolder.generalData.platformSideWidth.max;
            SetUpPlatformSize();
        }

        private void Update()
        {
            if (!IsPlaying()) return;

            if (gameFlow.RunState != TTGameFlow.IngameState.Normal) return;

            // The shrink timer runs whether or not useSidesShrink is set; that flag gates only the
            // trimming below.
            if (!sideShrinkStarted)
            {
                if (timeToStartSideShrink <= DateTime.Now)
                {
                    sideShrinkStarted = true;

                    shrinkTween = LeanTween.value(gameObject, ShrinkSide, dataHolder.generalData.platformSideWidth.max, dataHolder.generalData.platformSideWidth.min, dataHolder.generalData.shrinkDurationSeconds)
                        .setOnComplete(ShrinkSideEnded);
                }
            }

            if (dataHolder.generalData.useSidesShrink)
            {
                // Trimming only lowers widths. A side already narrower from breaks keeps its
                // width, and a heal above the cap is cut back here on the next frame.
                if (leftSideWidth > currentPlatformSideWidth)
                {
                    leftBody.transform.localScale = new Vector3(currentPlatformSideWidth, 1, 1);
                    leftSideWidth = currentPlatformSideWidth;
                }

                if (rightSideWidth > currentPlatformSideWidth)
                {
                    rightBody.transform.localScale = new Vector3(currentPlatformSideWidth, 1, 1);
                    rightSideWidth = currentPlatformSideWidth;
                }
            }
        }

        void ShrinkSide(float value)
        {
            currentPlatformSideWidth = value;
        }

        /// <summary>
        /// Cancels by id when the tween finishes. shrinkTween keeps its reference and
        /// sideShrinkStarted stays true, so the shrink does not restart within the run.
        /// </summary>
        void ShrinkSideEnded()
        {
            if (shrinkTween != null)
            {
                LeanTween.cancel(shrinkTween.id);
            }
        }

        public void BreakoffSidePiece(float hitRatio)
        {
            // A hitRatio of exactly 0 selects the right side.
            GameObject pieceToDrop = hitRatio < 0 ? leftSideFallingPiecePrefab : rightSideFallingPiecePrefab;

            // The prefab's local rotation is copied here and reapplied after reparenting, which
            // changes local angles.
            var localAngle = pieceToDrop.transform.localEulerAngles;
            GameObject droppingPiece = Instantiate(pieceToDrop, Vector3.one, Quaternion.identity);
            droppingPiece.transform.SetParent(platformRB.transform);
            droppingPiece.transform.localScale = new Vector3(dropOffSize, 1, 1);

            if (hitRatio < 0)
            {
                // The width never goes below 0, but a zero-width side still spawns pieces on
                // further hits.
                leftSideWidth = Mathf.Max(0, leftSideWidth - dropOffSize);
                leftBody.transform.localScale = new Vector3(leftSideWidth, 1, 1);

                // For example, with leftBody at -1, leftSideWidth 2 and dropOffSize 0.4, the width
                // becomes 1.6 and the piece sits at -1 - 1.6 - 0.2 = -2.8. That is the middle of
                // the strip between -2.6 and -3.0.
                droppingPiece.transform.localPosition = new Vector3(
                    leftBody.transform.localPosition.x - leftSideWidth - dropOffSize * 0.5f,
                     leftBody.transform.localPosition.y,
                     leftBody.transform.localPosition.z
                    );
            }
            else
            {
                rightSideWidth = Mathf.Max(0, rightSideWidth - dropOffSize);
                rightBody.transform.localScale = new Vector3(rightSideWidth, 1, 1);

                droppingPiece.transform.localPosition = new Vector3(
                    rightBody.transform.localPosition.x + rightSideWidth + dropOffSize * 0.5f,
                     rightBody.transform.localPosition.y,
                     rightBody.transform.localPosition.z
                    );
            }
            droppingPiece.transform.localEulerAngles = localAngle;
        }

        /// <summary>
        /// Exactly ±1 counts as a center hit, matching PlatformColors' ≤ 1 test.
        /// </summary>
        public void BallHitPlatform(float hitRatio, int perfectBounceCount)
        {
            //if abs>1, then the ball missed the platform center- so a side piece will be broken off the platform
            if (hitRatio > 1 || hitRatio < -1)
            {
                BreakoffSidePiece(hitRatio);
            }

            // The count is not reset here, so every further perfect bounce heals again. A side hit
            // arrives with a count of 0 from the controller, so a hit never both breaks and heals.
            // For example, with sidesHealSize 0.2 and startSideWidth 2, widths 1.2 and 2 become
            // 1.4 and 2.
            if (perfectBounceCount >= dataHolder.generalData.perfectBouncesBeforeHeal)
            {
                rightSideWidth += dataHolder.generalData.sidesHealSize;
                leftSideWidth += dataHolder.generalData.sidesHealSize;

                rightSideWidth = Mathf.Min(startSideWidth, rightSideWidth);
                leftSideWidth = Mathf.Min(startSideWidth, leftSideWidth);
                leftBody.transform.localScale = new Vector3(leftSideWidth, 1, 1);
                rightBody.transform.localScale = new Vector3(rightSideWidth, 1, 1);
            }
        }

        public override void OnRunEnter()
        {
            sideShrinkStarted = false;
            // Restarts the delay each run, and the cap goes back to max before the platform is
            // resized.
            timeToStartSideShrink = DateTime.Now.AddSeconds(dataHolder.generalData.shrinkDelaySeconds);

            currentPlatformSideWidth = dataHolder.generalData.platformSideWidth.max;
            Debug.Log("OnRunEnter - currentPlatformSideWidth=" + currentPlatformSideWidth);
            SetUpPlatformSize();

            transform.localScale = new Vector3(1, dataHolder.generalData.platformSizeY, 1);
        }

        private void SetUpPlatformSize()
        {
            // The full side width comes from the current cap, so OnRunContinue after some
            // shrinking restores the sides only to the shrunk cap. God mode doubles both the side
            // and the center width.
            startSideWidth = currentPlatformSideWidth;
            centerWidth = dataHolder.generalData.platformCenterWidth;
            dropOffSize = dataHolder.generalData.sideBreakSize;

            if (dataHolder.generalData.godMode)
            {
                startSideWidth *= 2;
                centerWidth *= 2;
            }

            centerBody.transform.localScale = new Vector3(centerWidth, 1, 1);

            // The sides are pivoted at the center's edges; centerWidth 2 places them at -1 and +1.
            leftBody.transform.localPosition = new Vector3(-centerWidth * 0.5f, 0, 0);
            leftBody.transform.localScale = new Vector3(startSideWidth, 1, 1);
            leftSideWidth = startSideWidth;

            rightBody.transform.localPosition = new Vector3(centerWidth * 0.5f, 0, 0);
            rightBody.transform.localScale = new Vector3(startSideWidth, 1, 1);
            rightSideWidth = startSideWidth;
        }

        public override void OnRunExit()
        {
            // Resets to full size and drops the tween. sideShrinkStarted is cleared later, by
            // OnRunEnter.
            currentPlatformSideWidth = dataHolder.generalData.platformSideWidth.max;

            SetUpPlatformSize();

            if (shrinkTween != null)
            {
                LeanTween.cancel(shrinkTween.id);
            }

            shrinkTween = null;
        }

        public override void OnRunLose()
        {
            if (shrinkTween != null)
            {
                // Paused on a loss so that the shrink does not advance until OnRunContinue resumes
                // it.
                LeanTween.pause(shrinkTween.id);
            }
        }

        public override void OnRunContinue()
        {
            // Any broken pieces are restored, up to the current cap, before the tween resumes.
            SetUpPlatformSize();

            transform.rotation = Quaternion.Euler(Vector3.zero);

            if (shrinkTween != null)
            {
                LeanTween.resume(shrinkTween.id);
            }
        }

        public override void OnRunPause()
        {
            if (shrinkTween != null)
            {
                LeanTween.pause(shrinkTween.id);
            }
        }

        public override void OnRunResume()
        {
            if (shrinkTween != null)
            {
                LeanTween.resume(shrinkTween.id);
            }
        }
    }
}
