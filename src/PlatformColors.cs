/*
 * Sets the colors of the platform's center, stroke and side sprite renderers, taking the combo or
 * normal palette from comboModeManager.IsComboOn. On a ball hit, step1 tints the sides and records
 * an expiry time, then step2 recolors the center and strokes. SetColors_Update runs from
 * PlatformController2's fixed step and puts the sides back to their base color once that time
 * passes. Run enter and run exit both reset every renderer to the normal palette.
 */
using System;
using UnityEngine;

namespace ObroVik
{
    public class PlatformColors : MonoBehaviour
    {
        public ComboModeManager comboModeManager;
        public Color normalCenterColor;
        public Color normalMarginsColor;
        public Color normalSideColor;
        public Color breakSideColor;
        public Color perfectSideColor;
        public Color comboCenterColor;
        public Color comboMarginsColor;
        public Color comboSideColor;
        public Color comboBreakSideColor;
        public Color comboPerfectSideColor;
        public SpriteRenderer centerSR;
        public SpriteRenderer leftStrokeSR;
        public SpriteRenderer rightStrokeSR;
        public SpriteRenderer leftSideSR;
        public SpriteRenderer rightSideSR;
        public float breakSideColorTime = 1;
        public float perfectSideColorTime = 1;

        /// <summary>
        /// True while a hit tint is on the sides; SetColors_Update restores side colors only while
        /// it is set.
        /// </summary>
        bool isSideColorEffectActive;
        DateTime sideColorEffectExpire;

        public void SetColors_Update()
        {
            if (isSideColorEffectActive)
            {
                // This compares against wall-clock DateTime.Now, so the tint runs out in real
                // time, independent of Unity's time scale.
                if (sideColorEffectExpire <= DateTime.Now)
                {
                    isSideColorEffectActive = false;

                    // The base color is picked from the combo state at the moment of expiry, not
                    // the state at the time of the hit.
                    leftSideSR.color = comboModeManager.IsComboOn ? comboSideColor : normalSideColor;
                    rightSideSR.color = comboModeManager.IsComboOn ? comboSideColor : normalSideColor;
                }
            }
        }

        float currentPlatformSideWidth;
        DateTime timeToStartSideShrink;

        bool sideShrinkStarted;
        LTDescr shrinkTween;

        public void SetColors_BallHitPlatform_step1(float hitRatio)
        {
            // A center hit is |hitRatio| ≤ 1, and both sides get the perfect color for
            // perfectSideColorTime. Otherwise only the side matching the sign is tinted: 1.3 tints
            // the right side, -1.3 the left, and the other side keeps its current color.
            if (Mathf.Abs(hitRatio) <= 1)
            {
                sideColorEffectExpire = DateTime.Now.AddSeconds(perfectSideColorTime);

                rightSideSR.color = comboModeManager.IsComboOn ? comboPerfectSideColor : perfectSideColor;
                leftSideSR.color = comboModeManager.IsComboOn ? comboPerfectSideColor : perfectSideColor;
            }
            else
            {
                if (hitRatio > 0)
                {
                    rightSideSR.color = comboModeManager.IsComboOn ? comboBreakSideColor : breakSideColor;
                }
                else
                {
                    leftSideSR.color = comboModeManager.IsComboOn ? comboBreakSideColor : breakSideColor;
                }

                sideColorEffectExpire = DateTime.Now.AddSeconds(breakSideColorTime);
            }

            // Set on both paths; a new hit before expiry just replaces the expiry time.
            isSideColorEffectActive = true;
        }

        public void SetColors_BallHitPlatform_step2()
        {
            if (comboModeManager.IsComboOn)
            {
                centerSR.color = comboCenterColor;
                leftStrokeSR.color = comboMarginsColor;
                rightStrokeSR.color = comboMarginsColor;
            }
            else
            {
                centerSR.color = normalCenterColor;
                leftStrokeSR.color = normalMarginsColor;
                rightStrokeSR.color = normalMarginsColor;
            }
        }

        /// <summary>
        /// Clearing the flag stops a pending SetColors_Update restore from overwriting these normal
        /// colors.
        /// </summary>
        public void SetColors_OnRunEnter()
        {
            isSideColorEffectActive = false;

            leftSideSR.color = normalSideColor;
            rightSideSR.color = normalSideColor;

            centerSR.color = normalCenterColor;
            leftStrokeSR.color = normalMarginsColor;
            rightStrokeSR.color = normalMarginsColor;
        }

        public void SetColors_OnRunExit()
        {
            isSideColorEffectActive = false;

            leftSideSR.color = normalSideColor;
            rightSideSR.color = normalSideColor;

            centerSR.color = normalCenterColor;
            leftStrokeSR.color = normalMarginsColor;
            rightStrokeSR.color = normalMarginsColor;
        }
    }
}
