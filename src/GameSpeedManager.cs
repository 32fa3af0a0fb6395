/*
 * Sets Time.timeScale for each run phase and scales Time.fixedDeltaTime by the same factor from an
 * unscaled base, so physics steps keep pace with game time. Pause and end save the current pair
 * and restore real time. Resume restores the saved pair, while continue restores the scale and
 * recomputes the step. graceTimeScale ramps speed back up: SetFirstBounceAfterTutorialTimeScale
 * drops it to the grace speed, and each SetNormalTimeScale raises it toward gameSpeed. TimeScale
 * reports that grace value, not Time.timeScale.
 */
using UnityEngine;
namespace ObroVik
{
    public class GameSpeedManager : TTBehaviour
    {
        private TimeEffect timeEffect;
        private float graceTimeScale;
        private float currentTimeScale = 1f;

        private float pausedTimeScale = 1f;
        private float pausedFixedDeltaTime = 1f;
        private float baseFixedDeltaTime = -1f;


        public override void OnRunEnter()
        {
            // Each run starts grace at full speed, so with a non-negative increase
            // SetNormalTimeScale keeps full speed until the grace speed is set.
            graceTimeScale = dataHolder.generalData.gameSpeed;

            // -1 marks the base as unread; it is captured once, on the first run enter, before any
            // scaling here.
            if (baseFixedDeltaTime == -1)
            {
                baseFixedDeltaTime = Time.fixedDeltaTime;
            }

            if (Tutorial.IsActive)
            {
                currentTimeScale = 0.5f;
                Time.timeScale = currentTimeScale;
                // Example: a base of 0.02 at scale 0.5 gives a fixed step of 0.01.
                Time.fixedDeltaTime = baseFixedDeltaTime * currentTimeScale;
            }
            else
            {
				currentTimeScale = dataHolder.generalData.gameSpeed;
                Time.timeScale = currentTimeScale;
                Time.fixedDeltaTime = baseFixedDeltaTime * currentTimeScale;
            }

        }

        public override void OnRunPause()
        {
            pausedTimeScale = Time.timeScale;
            pausedFixedDeltaTime = Time.fixedDeltaTime;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = baseFixedDeltaTime;
        }

        public override void OnRunResume()
        {
            Time.timeScale = pausedTimeScale;
            Time.fixedDeltaTime = pausedFixedDeltaTime;
        }


        public override void OnRunEnd()
        {
            pausedTimeScale = Time.timeScale;
            pausedFixedDeltaTime = Time.fixedDeltaTime;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = baseFixedDeltaTime;
        }

        public override void OnRunContinue()
        {
            Time.timeScale = pausedTimeScale;
            // Unlike resume, this derives the step from the base instead of restoring the saved
            // step.
            Time.fixedDeltaTime = baseFixedDeltaTime * pausedTimeScale;
        }

        public void SetAttachTimeScale()
        {
            if (Tutorial.IsActive)
            {
                Time.timeScale = dataHolder.generalData.tutorialAttachGameSpeed;
                Time.fixedDeltaTime = baseFixedDeltaTime * dataHolder.generalData.tutorialAttachGameSpeed;
            }
            else
            {
                Time.timeScale = dataHolder.generalData.attachGameSpeed;
                Time.fixedDeltaTime = baseFixedDeltaTime * dataHolder.generalData.attachGameSpeed;
            }
            
        }

        public void SetNormalTimeScale()
        {
            // Example: grace 0.6, increase 0.1 and gameSpeed 1 give 0.7, 0.8 and so on, then stay
            // at 1.
            graceTimeScale += dataHolder.generalData.ftueGraceGameSpeedIncrease;
            if (graceTimeScale > dataHolder.generalData.gameSpeed) {
                graceTimeScale = dataHolder.generalData.gameSpeed;
            }
            Time.timeScale = graceTimeScale;
            Time.fixedDeltaTime = baseFixedDeltaTime * graceTimeScale;
        }

        public float TimeScale
        {
            get
            {
                return graceTimeScale;
            }
        }


        public void SetFirstBounceAfterTutorialTimeScale()
        {
			graceTimeScale = dataHolder.generalData.ftueGraceGameSpeed;

            Time.timeScale = graceTimeScale;
            Time.fixedDeltaTime = baseFixedDeltaTime * graceTimeScale;
        }

    }

}
