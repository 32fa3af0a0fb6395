/*
 * Drives the ball in a platform-bounce run. The ball falls under Rigidbody2D physics and sticks to
 * the platform on contact. DetachFromPlatform then launches it with a velocity that
 * DetermineBounceVelocity worked out at landing. FixedUpdate tracks the climb and fall and erases
 * trajectory preview points as the ball passes them. While the tutorial is active and not at its
 * final detach, the ball is kinematic and FixedUpdate walks it along a precomputed route instead.
 * A run pause saves and restores the rigidbody, and collisions or triggers that arrive while
 * paused are replayed on resume.
 */
using ObroVik;
using ObroVik.Analytics;
using ObroVik.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik
{
public class BallController2 : TTBehaviour
{
    public enum BallVerticalState
    {
        Static,
        MoveDown,
        HitPlatform,
        Attached,
        Detaching,
        MoveUp
    }

    public enum BallHorizontalState
    {
        Static,
        MoveNormal,
        HitPlatform,
        Attached,
        Detaching
    }


    /// <summary>
    /// Static, so every BallController2 shares one vertical state. It goes from Static to MoveDown
    /// at start, to Attached on a platform hit, to MoveUp on detach, and back to MoveDown at the
    /// apex or off a platform edge.
    /// </summary>
    public static BallVerticalState verticalState = BallVerticalState.Static;
    public static BallVerticalState verticalStatePrev;
    public static BallHorizontalState horizontalState;

    private Vector3 initialPosition;
    private Vector3 initialScale;

    public Rigidbody2D rb;
    private PlatformController2 platform;

    public Tutorial tutorial;
    private Vector2 bounceVelocity;
    private bool isPerfectJump;
    private BallTrail ballTrail;
    private BallVisualEffects visualEffects;

    private float perfectZone = 0.5f;
    public BallTrajectory trajectory;

    /// <summary>
    /// Points of a scripted tutorial jump, taken from the trajectory preview. routeTargetIndex is
    /// the point the ball is heading to, and 0 means no route is being followed.
    /// </summary>
    private Vector3[] tutorialRoute;
    private int routeTargetIndex;
    private Vector2 velocityBeforeSizeChange;

    public Text horizontalStateText;
    public Text verticalStateText;

    float minZoneYvelocity = 24f;

    /// <summary>
    /// Latest trigger and collision that arrived during a pause, replayed by OnRunResume. Only the
    /// most recent of each kind is kept.
    /// </summary>
    private Collider2D delayedTriggerEnter;
    private bool tutorialDetachDelayed;
    private Collision2D delayedEnterCollision;

    

    public override void Awake()
    {
        base.Awake();

        rb = GetComponent<Rigidbody2D>();
        platform = FindObjectOfType<PlatformController2>();
        
        // Kinematic until StartBallMovement, so the ball stays put before a run begins.
        rb.isKinematic = true;

        initialPosition = transform.position;
        initialScale = transform.localScale;
        ballTrail = GetComponent<BallTrail>();
        visualEffects = GetComponent<BallVisualEffects>();
    }

    
    private void OnTriggerEnter2D(Collider2D col)
    {
        // While paused, the event is stored and handled later from OnRunResume. Clearing the field
        // below keeps the replayed call from being queued again.
        if(IsPaused())
        {            
            delayedTriggerEnter = col;
            return;
        }

        delayedTriggerEnter = null;

        if (col.gameObject.tag == "Death")
        {
            Debug.Log("Death");
            // In god mode the ball is not lost. It is put back at its starting height above the
            // platform's current x and launched again.
            if(dataHolder.generalData.godMode)
            {
                StopBallMovement();
                Vector3 ballPos = initialPosition;
                ballPos.x = platform.transform.position.x;
                transform.position = ballPos;
                StartBallMovement();
            }
            else
            {
                StopBallMovement();
                gameFlow.LoseRun(false);                      
            }
        }
        else if (verticalState == BallVerticalState.Attached && col.gameObject.tag == "FallOffEdge")
        {
            verticalState = BallVerticalState.MoveDown;
        }
    }

    public void DetachFromPlatform()
    {
        Debug.Log("=== Detach verticalState=" + verticalState + " tutorial=" + Tutorial.CurrentStep);
        // Only an attached ball can jump; any other call is ignored.
        if (verticalState != BallVerticalState.Attached)
            return;        

        // Restarts the preview erasing in FixedUpdate from the first point of the new jump.
        normalBounceNextTrajectoryIndex = 0;        

        verticalState = BallVerticalState.MoveUp;        
        // Horizontal boost from the platform's motion, speedRatio times maxPlatformSpeedAddition,
        // added to the bounce velocity chosen at landing.
        Vector2 platMomentum = Vector2.right * platform.speedRatio * dataHolder.generalData.maxPlatformSpeedAddition;

        ballTrail.BallLeavePlatform();
        visualEffects.OnJumpEffects();

        // Unparents while keeping the world position, and undoes any scale taken on from the
        // platform's hierarchy.
        transform.SetParent(null, true);
        transform.localScale = initialScale;
        

        // Tutorial jumps before the final detach are scripted. The jump velocity is set only while
        // the trajectory is built and saved as tutorialRoute, then zeroed with the body kinematic
        // so FixedUpdate walks the route, starting at its second point.
        if (Tutorial.IsActive && !tutorial.IsDetachFinal())
        {
            Debug.Log("Tutorial override jump");
            rb.velocity = bounceVelocity + platMomentum;
            trajectory.UpdateTrajectory();
            tutorialRoute = trajectory.GetTrajectory();
            rb.velocity = Vector3.zero;
            
            float scaleBefore = rb.gravityScale;
            rb.isKinematic = true;
            Debug.Log("===== scaleBefore=" + scaleBefore + " after=" + rb.gravityScale);
            
            routeTargetIndex = 1;
            tutorialDetachDelayed = false;            
        }
        else
        {
            Debug.Log("Normal jump");
            rb.velocity = bounceVelocity + platMomentum;
            rb.isKinematic = false;            
            trajectory.UpdateTrajectory();


            // On the final tutorial detach the jump is real physics, and the tutorial's last step
            // starts with its own time scale.
            if (Tutorial.IsActive && tutorial.IsDetachFinal())
            {
                gameSpeedManager.SetFirstBounceAfterTutorialTimeScale();
                tutorial.StartFinalStep();
            }
        }

        tutorial.BallDetach();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {        
        // Same deferral as OnTriggerEnter2D.
        if(IsPaused())
        {
            Debug.Log("Delaying collision");
            delayedEnterCollision = collision;
            return;
        }

        delayedEnterCollision = null;

        if (collision.gameObject.tag == "Platform")
        {            
            // Repeat contacts while already attached, and extra contacts the tutorial wants
            // ignored, must not rerun the landing.
            if (verticalState == BallVerticalState.Attached)
                return;
            if (tutorial.IsTutorialIgnoreExtraCollision())
                return;

            trajectory.HideTrajectory();

            verticalState = BallVerticalState.Attached;
            // The platform turns the contact points into a hit ratio, and DetermineBounceVelocity
            // stores the jump for the next DetachFromPlatform.
            float jumpRatio = platform.BallHitPlatform(collision.contacts);            
            DetermineBounceVelocity(jumpRatio);

            visualEffects.OnHitEffects(isPerfectJump);
            ballTrail.BallHitPlatform(isPerfectJump);            

            // Parenting to the platform's parent makes the ball ride along with it until detach.
            transform.SetParent(collision.transform.parent, true);            

            tutorial.BallAttach();
        }        
    }

    void DetermineBounceVelocity(float hitRatio)
    {
        data = dataHolder.generalData;

        float ratio = Mathf.Abs(hitRatio);        

        // The base height is the last bounce's vertical speed clamped into the normal range; after
        // StopBallMovement it starts from 0 clamped.
        float yBounceVelocity = dataHolder.generalData.vyNormalBounce.Clamp(prevYvelocity);
        bounceVelocity = new Vector2(0, yBounceVelocity);

        // An absolute ratio up to 1 is a perfect hit; beyond that the ball landed outside the
        // perfect area.
        isPerfectJump = ratio <= 1;

        if (isPerfectJump)
        {
            // Maps the ratio from -1..1 to 0..1 for x, while extra height peaks at the centre. For
            // example, hitRatio 0.5 gives xRatio 0.75 and yRatio 0.5.
            float xRatio = (hitRatio + 1) * 0.5f;
            float yRatio = (1 - ratio);
            bounceVelocity.x = data.xVelocityRange.Lerp(xRatio);
            bounceVelocity.y += data.yVelocityAdd.Lerp(yRatio);
        }
        else
        {                   
            // Off hits take the x range end on the side of the hit and lose yVelocityDec of
            // height.
            bounceVelocity.x = hitRatio > 0 ? data.xVelocityRange.max : data.xVelocityRange.min;
            bounceVelocity.y -= data.yVelocityDec;            
        }

        // God mode marks the bounce perfect only after the velocity is chosen, so it changes the
        // final clamp and the effects but not x.
        if (dataHolder.generalData.godMode)
            isPerfectJump = true;

        if (isPerfectJump)
        {
            bounceVelocity.y = dataHolder.generalData.vyPerfectBounce.Clamp(bounceVelocity.y);
        }
        else
        {
            bounceVelocity.y = dataHolder.generalData.vyNormalBounce.Clamp(bounceVelocity.y);
        }
        
        Debug.Log("========= Bounce Velocity" + bounceVelocity.ToString("F2"));
        // Feeds the base height of the next bounce.
        prevYvelocity = bounceVelocity.y;
    }

    float prevYvelocity;
    float rbMass;
    float prevBallY;

    int normalBounceNextTrajectoryIndex;

    private float tutorialSpeedRatio = 1;

    private void FixedUpdate()
    {
        if (IsPaused() || !IsPlaying())
            return;

        if (verticalState == BallVerticalState.MoveUp)
        {
            // Apex check: the first fixed step where y drops below the previous step's y switches
            // MoveUp to MoveDown.
            if (transform.position.y < prevBallY)
            {
                verticalState = BallVerticalState.MoveDown;
            }
        }

        // routeTargetIndex above 0 marks a scripted tutorial jump in progress.
        if (Tutorial.IsActive && routeTargetIndex > 0)
        {
            if(tutorial.IsTutorialFixBallSpeed())
            {
                // While the tutorial fixes ball speed, the ratio moves 0.01 per fixed step toward
                // 1 when the platform moves and toward 0 when it stops, so a full swing takes 100
                // steps.
                tutorialSpeedRatio += PlatformController2.IsMoving ? 0.01f : -0.01f;
                tutorialSpeedRatio = FloatRange.ZeroOne.Clamp(tutorialSpeedRatio);
            }
            else
            {
                tutorialSpeedRatio = 1;
            }

            float speed = dataHolder.generalData.tutorialBallSpeed.Evaluate(tutorialSpeedRatio);                

            transform.position = Vector3.MoveTowards(transform.position, tutorialRoute[routeTargetIndex], speed * Time.fixedDeltaTime);
            
            // Reaching a route point erases its preview segment and targets the next point.
            if (transform.position == tutorialRoute[routeTargetIndex])
            {                    
                trajectory.EraseTrajectory(routeTargetIndex);
                routeTargetIndex++;
            }

            // After the last point, physics takes over again with the trajectory's final velocity.
            if (routeTargetIndex == tutorialRoute.Length)
            {                   
                Debug.Log("Ball FixedUpdate, end of route");                                                
                routeTargetIndex = 0;                    
                rb.velocity = trajectory.GetFinalV();
                rb.isKinematic = false;
            }
        }

        if (!Tutorial.IsActive)
        {
            if (verticalState == BallVerticalState.MoveUp || verticalState == BallVerticalState.MoveDown)
            {
                // The trajectory preview is erased point by point as the ball passes each x in its
                // direction of flight. At most BallTrajectory.MaxPoints are handled, and never more
                // than positionsHit holds.
                if (normalBounceNextTrajectoryIndex < BallTrajectory.MaxPoints && normalBounceNextTrajectoryIndex < trajectory.positionsHit.Length)
                {
                    // Sign of vx times the x gap is at least 0 once the ball is at or past the
                    // point. For example, vx -3, x 2 and point 2.5 give 0.5, so that point is
                    // erased. At most one point goes per fixed step.
                    if (Mathf.Sign(rb.velocity.x) * (transform.position.x - trajectory.positionsHit[normalBounceNextTrajectoryIndex].x) >= 0)
                    {
                        normalBounceNextTrajectoryIndex++;
                        trajectory.EraseTrajectory(normalBounceNextTrajectoryIndex - 1);
                    }
                }
            }
        }
        

        // Kept for the apex check in the next fixed step; not updated while paused or not playing.
        prevBallY = transform.position.y;
    }
    
    /// <summary>
    /// Launches the ball from rest with the data's gravity and start velocity; used at run start,
    /// on continue and on god-mode respawn.
    /// </summary>
    private void StartBallMovement()
    {
        rb.isKinematic = false;
        rb.gravityScale = dataHolder.generalData.ballGravityScale;
        rb.velocity = dataHolder.generalData.ballStartVelocity;        
        verticalState = BallVerticalState.MoveDown;
    }

    /// <summary>
    /// Freezes the ball without changing isKinematic and clears the saved bounce speeds.
    /// </summary>
    private void StopBallMovement()
    {
        rb.velocity = Vector2.zero;
        Debug.Log("rb.gravityScale = 0f");
        rb.gravityScale = 0;
        
        prevYvelocity = 0;
        bounceVelocity = Vector2.zero;
        verticalState = BallVerticalState.Static;
    }

    Vector2 velocityBeforePause;
    float gravityScaleBeforePause;
    bool kinematicBeforePause;

    /// <summary>
    /// Saves the body state, then freezes it unless a tutorial route is driving an already
    /// kinematic ball, which FixedUpdate stops moving while paused anyway.
    /// </summary>
    public override void OnRunPause()
    {
        Debug.Log("Ball pause rb.isKinematic=" + rb.isKinematic + " rb.velocity=" + rb.velocity + " rb.gravityScale=" + rb.gravityScale + " Tutorial.IsActive=" + Tutorial.IsActive);
        
        velocityBeforePause = rb.velocity;
        gravityScaleBeforePause = rb.gravityScale;
        kinematicBeforePause = rb.isKinematic;

        if (!Tutorial.IsActive || !kinematicBeforePause)
        {
            rb.isKinematic = true;
            Debug.Log("rb.gravityScale = 0f");
            rb.gravityScale = 0;
            rb.velocity = Vector2.zero;
        }        
    }
    
    public override void OnRunResume()
    {
        // Restores only under the same condition that froze the body, then replays deferred
        // events, collision first.
        if (!Tutorial.IsActive || !kinematicBeforePause)
        {
            rb.isKinematic = false;
            rb.gravityScale = gravityScaleBeforePause;
            rb.velocity = velocityBeforePause;
            
        }

        if (delayedEnterCollision != null)
            OnCollisionEnter2D(delayedEnterCollision);

        if (delayedTriggerEnter != null)
            OnTriggerEnter2D(delayedTriggerEnter);
    }

    float gravityScaleBeforeTutorialPause;
    Vector2 velocityBeforeTutorialPause = Vector2.zero;

    /// <summary>
    /// Uses fields apart from the run-pause ones, so this freeze and a run pause save their states
    /// separately.
    /// </summary>
    public void TutorialPauseFinalBounce()
    {
        velocityBeforeTutorialPause = rb.velocity;
        gravityScaleBeforeTutorialPause = rb.gravityScale;

        rb.isKinematic = true;

        Debug.Log("rb.gravityScale = 0f gravityScaleBeforeTutorialPause=" + gravityScaleBeforeTutorialPause);
        rb.gravityScale = 0;        
        rb.velocity = Vector2.zero;
    }

    public void TutorialResumeFinalBounce()
    {
        Debug.Log("Ball TutorialResumeFinalBounce gravityScaleBeforeTutorialPause=" + gravityScaleBeforeTutorialPause);
        rb.isKinematic = false;
        rb.gravityScale = gravityScaleBeforeTutorialPause;
        rb.velocity = velocityBeforeTutorialPause;
    }

    /// <summary>
    /// Reports a PerfectBounce stop event with 0, then respawns the ball unparented and rescaled at
    /// its starting height above the platform.
    /// </summary>
    public override void OnRunContinue()
    {
        statisticsManager.ReportStopEventInRow("PerfectBounce", 0);

        Vector3 ballPos = initialPosition;
        ballPos.x = platform.transform.position.x;
        transform.SetParent(null, true);
        transform.position = ballPos;
        transform.localScale = initialScale;
        StartBallMovement();


    }

    public override void OnRunEnter()
    {
        if (Tutorial.IsActive)
        {
            StartBallMovement();
        }
        else
        {
            StartBallMovement();
        }
    }

    /// <summary>
    /// Returns the ball to its start, and zeroing routeTargetIndex ends any tutorial route.
    /// </summary>
    public override void OnRunExit()
    {
        StopBallMovement();
        transform.SetParent(null, true);
        transform.position = initialPosition;
        transform.localScale = initialScale;

        routeTargetIndex = 0;
    }
}
}
