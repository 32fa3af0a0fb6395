/*
 * Moves the platform sideways under touch control and coordinates each ball bounce with the ball
 * and the side pieces. Touch, hold and release events switch horizontalState. FixedUpdate ramps
 * baseSpeedRatio between 0 and 1, shapes it through speedCurve into moveSpeed, then tilts and
 * translates the platform. BallHitPlatform scores a contact, updates stats, sounds, colors and
 * combo, and starts the vertical state sequence. Over later fixed steps FixedUpdate waits for
 * platformRB to dip and come back up before it detaches the ball and passes the stored hit ratio
 * to PlatformSides. Both state fields are static, so they are shared by every instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik
{
    public class PlatformController2 : TTBehaviour
    {
        public enum PlatformHorizontalState
        {
            Static, Accelerate, MaxSpeed, Decelerate, TutorialPause
        }

        public enum PlatformVerticalState
        {
            NoBall, HasBallMoveDown, HasBallMoveUp, ReadyToReleaseBall
        }

        public static PlatformHorizontalState horizontalState = PlatformHorizontalState.Static;
        public static PlatformVerticalState verticalState = PlatformVerticalState.NoBall;
        /// <summary>
        /// Only Accelerate and MaxSpeed count as moving; Decelerate reports false even while the
        /// platform still slides.
        /// </summary>
        public static bool IsMoving
        {
            get { return horizontalState == PlatformHorizontalState.Accelerate || horizontalState == PlatformHorizontalState.MaxSpeed; }
        }

        public BallController2 ball;

        bool mouseDown;
        public float moveSpeed;       // To show in inspector
        public float speedRatio;      // To show in inspector
        public GameObject effects;
        public GameObject platformRB;
        public ScoreLineManager scoreLineManager;
        public PlatformColors platformColors;
        public AnimationCurve speedCurve;

        /// <summary>
        /// Linear ramp position from 0 (still) to 1 (full speed); the Range attribute limits only
        /// the inspector, and FixedUpdate clamps it in code.
        /// </summary>
        [Range(0f, 1f)]
        public float baseSpeedRatio = 0;


        float speedIncreaseStep;
        float speedDecreaseStep;
        public PlatformSides platformSides;

        Vector3 defaultPlatformPosition;
        /// <summary>
        /// Stays 2 until Start copies the width from platformSides; it is the divisor scale for the
        /// hit ratio.
        /// </summary>
        float centerWidth = 2f;
        public ComboModeManager comboModeManager;
        public Tutorial tutorial;

        public Text horizontalStateText;
        public Text verticalStateText;

        /// <summary>
        /// platformRB's local y from the previous fixed step, used to notice when the body starts
        /// rising again after a hit.
        /// </summary>
        float platformPrevY;
        /// <summary>
        /// Consecutive perfect bounces outside the tutorial; zeroed by a side hit and by run enter,
        /// exit and lose.
        /// </summary>
        int perfectBounceCount = 0;
        /// <summary>
        /// Kept so that PlatformSides receives this hit's ratio only when the ball is released,
        /// some fixed steps after contact.
        /// </summary>
        float lastHitRatio;

        public override void Awake()
        {
            // Each subscription made here is removed again in OnDestroy.
            base.Awake();

            InputListener.TouchScreen += InputListener_TouchScreen;
            InputListener.ReleaseScreen += InputListener_ReleaseScreen;
            InputListener.HoldScreen += InputListener_HoldScreen;
        }

        public void Start()
        {
            defaultPlatformPosition = transform.position;
            centerWidth = platformSides.centerWidth;
        }

        private void OnDestroy()
        {
            InputListener.TouchScreen -= InputListener_TouchScreen;
            InputListener.ReleaseScreen -= InputListener_ReleaseScreen;
            InputListener.HoldScreen -= InputListener_HoldScreen;

            base.OnDestroy();
        }

        void InputListener_TouchScreen(Vector3 position)
        {
            if (!IsPlaying()) return;
            if (tutorial.IsTutorialIgnoreTouch())
                return;

            mouseDown = true;

            // A touch during MaxSpeed leaves the state as it is; a touch while decelerating
            // switches straight back to accelerating.
            if (horizontalState == PlatformHorizontalState.Static || horizontalState == PlatformHorizontalState.Decelerate)
                horizontalState = PlatformHorizontalState.Accelerate;

            tutorial.TouchStarted();
        }

        private void InputListener_HoldScreen(Vector3 position)
        {
            // When the tutorial stops ignoring touch during a hold, the hold acts as a fresh
            // touch, because the earlier touch was dropped. If the tutorial starts ignoring touch
            // while still pressed, the hold is turned into a release.
            if (tutorial.IsTutorialStopIgnoreTouch())
            {
                mouseDown = true;

                if (horizontalState == PlatformHorizontalState.Static || horizontalState == PlatformHorizontalState.Decelerate)
                    horizontalState = PlatformHorizontalState.Accelerate;

                tutorial.TouchStarted();
            }
            if (mouseDown && tutorial.IsTutorialIgnoreTouch())
            {
                InputListener_ReleaseScreen(position);
            }
        }

        void InputListener_ReleaseScreen(Vector3 position)
        {
            mouseDown = false;
            // Release from Static changes nothing, but TouchStopped is still reported.
            if (horizontalState == PlatformHorizontalState.Accelerate || horizontalState == PlatformHorizontalState.MaxSpeed)
                horizontalState = PlatformHorizontalState.Decelerate;

            tutorial.TouchStopped();
        }

        /// <summary>
        /// Set by OnRunExit so that the first fixed step outside play resets position and rotation
        /// once, even though FixedUpdate otherwise returns early then.
        /// </summary>
        private bool setPositionAfterExit = false;
        private void FixedUpdate()
        {
            if (!IsPlaying())
            {
                if (setPositionAfterExit)
                {
                    transform.position = defaultPlatformPosition;
                    transform.rotation = Quaternion.Euler(Vector3.zero);
                    setPositionAfterExit = false;
                }

                return;
            }

            // Motion and the bounce sequence advance only in the Normal and Tutorial run states.
            if (gameFlow.RunState != TTGameFlow.IngameState.Normal && gameFlow.RunState != TTGameFlow.IngameState.Tutorial) return;

            // The step sizes are recomputed each step. For example, a fixedDeltaTime of 0.02 with
            // platformTimeToMaxSpeed 0.5 gives 0.04 per step, so 25 steps to go from 0 to 1.
            speedIncreaseStep = Time.fixedDeltaTime / dataHolder.generalData.platformTimeToMaxSpeed;
            speedDecreaseStep = Time.fixedDeltaTime / dataHolder.generalData.platformTimeToMinSpeed;

            if (horizontalState == PlatformHorizontalState.Accelerate)
            {
                baseSpeedRatio += speedIncreaseStep;
                if (baseSpeedRatio >= 1)
                {
                    baseSpeedRatio = 1;
                    horizontalState = PlatformHorizontalState.MaxSpeed;
                }
            }
            else if (horizontalState == PlatformHorizontalState.Decelerate)
            {
                baseSpeedRatio -= speedDecreaseStep;

                if (tutorial.IsTutorialDecelerate())
                {
                    // Once the platform reaches decelerateStopX during a tutorial deceleration,
                    // the ratio is forced to 0. The check below then makes it Static at that
                    // point.
                    if (transform.position.x >= tutorial.decelerateStopX)
                    {
                        baseSpeedRatio = 0;
                    }
                }

                if (baseSpeedRatio <= 0)
                {
                    baseSpeedRatio = 0;
                    horizontalState = PlatformHorizontalState.Static;
                }
            }

            // Bounce sequence: HasBallMoveDown until platformRB rises above its previous y, then
            // HasBallMoveUp until y ≥ -0.01, where it snaps to zero. ReadyToReleaseBall lasts
            // exactly one step, and on that step the ball is detached and side breaking or healing
            // is applied.
            if (verticalState == PlatformVerticalState.HasBallMoveDown)
            {
                if (platformRB.transform.localPosition.y > platformPrevY)
                    verticalState = PlatformVerticalState.HasBallMoveUp;
            }
            else if (verticalState == PlatformVerticalState.HasBallMoveUp)
            {
                if (platformRB.transform.localPosition.y >= -0.01f)
                {
                    platformRB.transform.localPosition = Vector3.zero;
                    verticalState = PlatformVerticalState.ReadyToReleaseBall;
                }
            }
            else if (verticalState == PlatformVerticalState.ReadyToReleaseBall)
            {
                verticalState = PlatformVerticalState.NoBall;
                ball.DetachFromPlatform();
                platformSides.BallHitPlatform(lastHitRatio, perfectBounceCount);
            }

            speedRatio = speedCurve.Evaluate(baseSpeedRatio);

            // The tilt follows the linear ratio while the speed follows the curved one. For
            // example, a ratio of 0.5 with platformMaxAngle 20 gives a rotation of 10 degrees.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, baseSpeedRatio * dataHolder.generalData.platformMaxAngle));
            var usedMaxSpeed = Tutorial.IsActive ? dataHolder.generalData.platformTutorialMaxSpeed : dataHolder.generalData.platformMaxSpeed;
            moveSpeed = speedRatio * usedMaxSpeed;

            // With deceleration disabled, movement stops on release, but baseSpeedRatio still
            // ramps down, so the tilt eases back.
            if (horizontalState == PlatformHorizontalState.Decelerate && !dataHolder.generalData.platformDecelerates)
            {
                moveSpeed = 0;
            }

            transform.position += Vector3.right * moveSpeed * Time.fixedDeltaTime;
            platformColors.SetColors_Update();

            // Recorded after the vertical comparison above, so the next step compares against this
            // step's y.
            platformPrevY = platformRB.transform.localPosition.y;
        }

        /// <summary>
        /// Mean x of the contact points; with a float division, an empty array gives 0/0, which is
        /// NaN.
        /// </summary>
        float CalcAverageContactPoint(ContactPoint2D[] contacts)
        {
            float average = 0;

            foreach (var contact in contacts)
            {
                average += contact.point.x;
            }

            return average / contacts.Length;
        }

        /// <summary>
        /// Returns the hit ratio, measured from the platform center in units of half the center
        /// width.
        /// </summary>
        public float BallHitPlatform(ContactPoint2D[] contacts)
        {
            float xCoordOfContact = CalcAverageContactPoint(contacts);

            verticalState = PlatformVerticalState.HasBallMoveDown;
            platformPrevY = platformRB.transform.localPosition.y;
            //hitRatio is from -1 to 1 when the ball hit the platform center
            lastHitRatio = (xCoordOfContact - this.transform.position.x) / (centerWidth * 0.5f);
            if (dataHolder.generalData.godMode)
                lastHitRatio *= 0.5f;

            // God mode always counts as perfect, whatever the ratio.
            bool isPerfectBounce = dataHolder.generalData.godMode || Mathf.Abs(lastHitRatio) <= 1;

            if (!Tutorial.IsActive)
                statisticsManager.CountStat("Bounces", 1);

            // Counted only once the tutorial is over and the run's Bounces value is above 1.
            if (gameFlow.Tutorial_State == TTGameFlow.TutorialState.After && GetStatValueInRun("Bounces") > 1)
            {
                statisticsManager.CountStat("BouncesAfterTutorial", 1);
            }

            if (isPerfectBounce && !Tutorial.IsActive)
            {
                perfectBounceCount++;
                statisticsManager.CountStat("PerfectBounces", 1);
                if (dataHolder.generalData.godMode)
                    statisticsManager.CountStat("PerfectBounces", 499);//makes this increase by 500 total

                PlaySound(SoundId.hit_perfect);
                // Deactivating and then reactivating restarts the effects object even if it was
                // already active.
                effects.SetActive(false);
                effects.SetActive(true);
            }
            else if (!isPerfectBounce && !Tutorial.IsActive)
            {
                statisticsManager.CountStat("SideBounces", 1);
                statisticsManager.ReportResetEventInRow("PerfectBounces", 0);
                perfectBounceCount = 0;
                PlaySound(SoundId.platform_break);
                PlaySound(SoundId.hit_sides);
            }

            // During the tutorial neither branch above runs, but colors and combo are still
            // updated below.
            if (dataHolder.generalData.godMode)
            {
                platformColors.SetColors_BallHitPlatform_step1(0);//show center hit
            }
            else
            {
                platformColors.SetColors_BallHitPlatform_step1(lastHitRatio);
            }

            // SetCombo runs after step1 and before step2. Side tints therefore use the combo state
            // from before this hit, while center and stroke colors use the state after it.
            comboModeManager.SetCombo(perfectBounceCount, isPerfectBounce, false);
            platformColors.SetColors_BallHitPlatform_step2();

            scoreLineManager.TurnLinesOff();
            return lastHitRatio;
        }

        public override void OnRunEnter()
        {
            // The horizontal and vertical states are not reset here; OnRunExit and OnRunLose reset
            // them.
            mouseDown = false;

            baseSpeedRatio = 0;
            perfectBounceCount = 0;

            platformColors.SetColors_OnRunEnter();
            transform.position = defaultPlatformPosition;
            transform.rotation = Quaternion.Euler(Vector3.zero);
            moveSpeed = 0;
            platformRB.transform.localPosition = Vector3.zero;
        }

        public override void OnRunExit()
        {
            // FixedUpdate reads this flag to repeat the position reset and also level the rotation
            // once play has stopped.
            setPositionAfterExit = true;
            moveSpeed = 0;
            transform.position = defaultPlatformPosition;
            perfectBounceCount = 0;
            platformColors.SetColors_OnRunExit();
            horizontalState = PlatformHorizontalState.Static;
            verticalState = PlatformVerticalState.NoBall;
            platformPrevY = 0;
        }

        public override void OnRunEnd()
        {
            // Only speed is cleared; the states are left as they are.
            moveSpeed = 0;
            baseSpeedRatio = 0;
        }

        public override void OnRunLose()
        {
            moveSpeed = 0;
            baseSpeedRatio = 0;
            perfectBounceCount = 0;
            // This also ends the perfect streak and any pending acceleration.
            horizontalState = PlatformHorizontalState.Static;
        }

        public override void OnRunContinue()
        {
            // baseSpeedRatio is not touched, so the next fixed step resumes from whatever value it
            // holds.
            transform.rotation = Quaternion.Euler(Vector3.zero);
            mouseDown = false;

            moveSpeed = 0;
        }

        public override void OnRunPause() { }

        public override void OnRunResume() { }
    }
}
