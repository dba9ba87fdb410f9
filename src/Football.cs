/*
 * Runs a ball-juggling minigame. Each task throws the ball along a parabola toward a target point.
 * The player then kicks with the correct side (left or right screen half, or the arrow key), or
 * keeps the ball on a balancing arc by tilting the bird. Each completed task calls NextMove, which
 * banks the previous task's stake into the score and picks the next task at random. currentState
 * drives Update and is read by FootballHud through the public getters. Fail saves the best score
 * to PlayerPrefs, and DropCoroutine bounces the ball for two seconds before reloading the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

public class Football : BaseSceneManager<Football> {
    /// <summary>
    /// Index 0 of kickPoints and kickAnimationNames pairs with left input and index 1 with right,
    /// matching Kick's leftOrRight argument.
    /// </summary>
    [System.Serializable]
    private struct FootballKick
    {
        public List<Transform> kickPoints;
        public string idleAnimationName;
        public List<string> kickAnimationNames;
        public int stake;
    }

    /// <summary>
    /// The ball moves on an arc around center. Ball position 0 sits at top, and positions -1 and +1
    /// lie toward left and right.
    /// </summary>
    [System.Serializable]
    private struct FootballBalancer
    {
        public Transform center;
        public Transform top;
        public Transform left;
        public Transform right;
        public string idleAnimationName;
        public string playAnimationName;
        public int stake;
    }

    public enum FootballState
    {
        FS_NotStarted,
        FS_WaitingForKick,
        FS_WaitingForBalance,
        FS_Balance,
        FS_BallDropped
    }

    [SerializeField]
    private SkeletonAnimation ball;
    [SerializeField]
    private Material multiplyVersionOfMaterial;
    [SerializeField]
    private SkeletonAnimation bird;
    [SerializeField]
    private List<FootballKick> kicks;
    [SerializeField]
    private List<FootballBalancer> balances;
    [SerializeField]
    private FootballHud hud;

    /// <summary>
    /// Gravity in world units per second squared, shared by the throw and drop integrations.
    /// </summary>
    private const float g = 30.0f;

    private Vector3 ballVelocity;
    private float ballAngularVelocity;
    /// <summary>
    /// These handles let a new throw or catch stop the one still running, so at most one of each is
    /// active.
    /// </summary>
    private Coroutine throwCoroutine;
    private Coroutine catchCoroutine;

    private int currentKickNumber;
    private int currentKickLeftOrRight;

    private int currentBalanceNumber;

    /// <summary>
    /// Ball and bird positions on the balance bar are both in units where ±1 are the ends. The ball
    /// failing beyond ±1 ends the game, and the bird is clamped to that range.
    /// </summary>
    private float balanceTimer;
    private TrackEntry balanceTrackEntry;
    private float currentBalanceBallPosition;
    private float currentBalanceBallVelocity;
    private float currentBalanceBirdPosition;

    private FootballState currentState;

    private Bone rotateBone;

    /// <summary>
    /// Stake of the task in progress. It is added to score only when the next NextMove runs, that
    /// is, after the task succeeds. At Start it is 0, so the first NextMove adds nothing.
    /// </summary>
    private int stakeScore;
    private int score;

	void Start ()
    {
        
        hud.gameObject.SetActive(true);
        var ballRenderer = ball.GetComponent<SkeletonRenderer>();

        Dictionary<Slot, Material> customMaterials = ballRenderer.CustomSlotMaterials;

        // Slots that use the multiply blend mode are given the alternative material through the
        // renderer's per-slot override dictionary.
        foreach (Slot slot in ballRenderer.Skeleton.Slots)
        {
            if (slot.Data.BlendMode == BlendMode.Multiply)
            {
                customMaterials[slot] = multiplyVersionOfMaterial;
            }
        }

        rotateBone = ball.Skeleton.FindBone("IK_rotate");
        score = 0;

		NextMove ();
	}

    private void NextMove()
    {
        score += stakeScore;

        // Random.Range(0, 10) gives 0 to 9. A 0 (1 chance in 10) starts balance 0, a 1 or 2 (2 in
        // 10) starts kick 1, and 3 to 9 (7 in 10) start kick 0.
        int task = Random.Range(0, 10);
        if (task == 0)
        {
            StartBalanceTask(0);
        }
        else
        {
            StartKickTask(task < 3 ? 1 : 0);
        }
    }

    private void StartKickTask(int kickNumber)
    {
        currentKickNumber = kickNumber;
        // The side, 0 or 1, that the player has to press for this kick.
        currentKickLeftOrRight = Random.Range(0,2);

        ThrowBall(kicks[currentKickNumber].kickPoints[currentKickLeftOrRight].position);
        currentState = FootballState.FS_WaitingForKick;
        bird.AnimationState.SetAnimation(0, kicks[currentKickNumber].idleAnimationName, true);

        stakeScore = kicks[currentKickNumber].stake;
    }

    private void StartBalanceTask(int balanceNumber)
    {
        currentBalanceNumber = balanceNumber;

        ThrowBall(balances[currentBalanceNumber].top.position);
        currentState = FootballState.FS_WaitingForBalance;
        bird.AnimationState.SetAnimation(0, balances[currentBalanceNumber].idleAnimationName, true);

        stakeScore = balances[currentBalanceNumber].stake;
    }

    private void StartBalance()
    {
        currentState = FootballState.FS_Balance;
        currentBalanceBirdPosition = 0.0f;
        currentBalanceBallPosition = 0.0f;
        // Initial drift of 0.1 to 0.5 units per second with a random sign, so the ball always
        // starts rolling toward one end.
        currentBalanceBallVelocity = Random.Range(0.1f, 0.5f) * (Random.Range(0, 2) == 0 ? 1.0f : -1.0f);
        balanceTrackEntry = bird.AnimationState.SetAnimation(0, balances[currentBalanceNumber].playAnimationName, false);
        // The bird animation is scrubbed rather than played. Bird position -1..1 maps onto track
        // time 0..AnimationEnd, so 0 gives the midpoint and -1 the first frame.
        balanceTrackEntry.TrackTime = (currentBalanceBirdPosition + 1.0f) / 2.0f * balanceTrackEntry.AnimationEnd;
        // A balance lasts three seconds before NextMove throws the ball again.
        balanceTimer = 3.0f;
    }

    void Update () {
        if (currentState == FootballState.FS_WaitingForKick)
        {
            // && binds tighter than ||, so each condition reads as a click on that screen half, or
            // that arrow key.
            if (Input.GetMouseButtonDown(0) && Input.mousePosition.x < Screen.width / 2 || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                Kick(0);
            }
            else if (Input.GetMouseButtonDown(0) && Input.mousePosition.x >= Screen.width / 2 || Input.GetKeyDown(KeyCode.RightArrow))
            {
                Kick(1);
            }
        }
        else if (currentState == FootballState.FS_WaitingForBalance)
        {
            // Balancing starts once the falling ball passes below the top point. The throw
            // coroutine is stopped so it no longer moves the ball, and the ball snaps to top.
            if (ballVelocity.y < 0.0f && ball.transform.position.y < balances[currentBalanceNumber].top.position.y)
            {
                if (throwCoroutine != null)
                {
                    StopCoroutine(throwCoroutine);
                }
                ball.transform.position = balances[currentBalanceNumber].top.position;
                StartBalance();
            }
        }
        else if (currentState == FootballState.FS_Balance)
        {
            // The ball behaves as an unstable oscillator. Its acceleration is 5 times its own
            // offset (pushing away from the middle) plus 5 times the bird's offset. For example,
            // ball at 0.4 and bird at -0.4 give zero acceleration.
            currentBalanceBallPosition += currentBalanceBallVelocity * Time.deltaTime;
            currentBalanceBallVelocity += 5.0f * currentBalanceBallPosition * Time.deltaTime;
            currentBalanceBallVelocity += 5.0f * currentBalanceBirdPosition * Time.deltaTime;

            if (Input.GetMouseButton(0) && Input.mousePosition.x < Screen.width / 2 || Input.GetKey(KeyCode.LeftArrow))
            {
                currentBalanceBirdPosition -= 5.0f * Time.deltaTime;
            }
            else if (Input.GetMouseButton(0) && Input.mousePosition.x >= Screen.width / 2 || Input.GetKey(KeyCode.RightArrow))
            {
                currentBalanceBirdPosition += 5.0f * Time.deltaTime;
            }
            else
            {
                // With no input the bird drifts back toward 0 at 5 units per second. It snaps to 0
                // when the remaining distance is less than one step, so it doesn't overshoot.
                float returnToNeutralDelta = 5.0f * Time.deltaTime * Mathf.Sign(currentBalanceBirdPosition);
                if (Mathf.Abs(currentBalanceBirdPosition) > Mathf.Abs(returnToNeutralDelta))
                {
                    currentBalanceBirdPosition -= returnToNeutralDelta;
                }
                else
                {
                    currentBalanceBirdPosition = 0.0f;
                }
            }

            currentBalanceBirdPosition = Mathf.Clamp(currentBalanceBirdPosition, -1.0f, 1.0f);

            // Ball positions past ±1 end the game before the ball is placed for this frame.
            if (Mathf.Abs(currentBalanceBallPosition) > 1.0f)
            {
                Fail();
                return;
            }

            balanceTrackEntry.TrackTime = (currentBalanceBirdPosition + 1.0f) / 2.0f * balanceTrackEntry.AnimationEnd;

            // Vector3.Angle returns an unsigned angle in degrees, so both angles, converted here
            // to radians for Cos and Sin, lie between 0 and π.
            float leftAngle = (Mathf.PI / 180.0f) * Vector3.Angle(Vector3.right, balances[currentBalanceNumber].left.position - balances[currentBalanceNumber].center.position);
            float rightAngle = (Mathf.PI / 180.0f) * Vector3.Angle(Vector3.right, balances[currentBalanceNumber].right.position - balances[currentBalanceNumber].center.position);


            // Ball position -1..1 maps linearly from the left angle to the right angle; 0 gives
            // the angle halfway between them.
            float angle = Mathf.Lerp(leftAngle, rightAngle, (currentBalanceBallPosition + 1.0f) / 2.0f);

            float radius;
            // The radius blends from the center-to-top distance at 0 toward the center-to-left or
            // center-to-right distance at the ends, so the path need not be a circle.
            if (currentBalanceBallPosition < 0.0f)
            {
                radius = Mathf.Lerp((balances[currentBalanceNumber].center.position - balances[currentBalanceNumber].top.position).magnitude,
                                             (balances[currentBalanceNumber].center.position - balances[currentBalanceNumber].left.position).magnitude,
                                             Mathf.Abs(currentBalanceBallPosition));
            }
            else
            {
                radius = Mathf.Lerp((balances[currentBalanceNumber].center.position - balances[currentBalanceNumber].top.position).magnitude,
                                             (balances[currentBalanceNumber].center.position - balances[currentBalanceNumber].right.position).magnitude,
                                             Mathf.Abs(currentBalanceBallPosition));
            }

            Vector3 ballOldPosition = ball.transform.position;
            ball.transform.position = balances[currentBalanceNumber].center.position + new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 0.0f);
            // The distance moved, signed by horizontal direction, turns the ball bone by 100
            // degrees per unit.
            float angularDelta = (ball.transform.position - ballOldPosition).magnitude * Mathf.Sign((ball.transform.position - ballOldPosition).x);
            rotateBone.Rotation -= angularDelta * 100.0f;
            // Keeping velocities current lets a later Fail hand DropCoroutine the ball's latest
            // motion.
            ballVelocity = (ball.transform.position - ballOldPosition) / Time.deltaTime;
            ballAngularVelocity = -angularDelta * 100.0f / Time.deltaTime;

            balanceTimer -= Time.deltaTime;
            if (balanceTimer < 0.0f)
            {
                // NextMove starts a new task, which sets a new state and throws the ball from
                // where it sits.
                NextMove();
            }
        }
    }

    /// <summary>
    /// The kick animation plays on either side. Only the matching side opens a catch window; a
    /// wrong-side press changes nothing else, and the ball keeps falling.
    /// </summary>
    private void Kick (int leftOrRight) {
        bird.AnimationState.SetAnimation(0, kicks[currentKickNumber].kickAnimationNames[leftOrRight], false);
        bird.AnimationState.AddAnimation(0, kicks[currentKickNumber].idleAnimationName, true, 0.0f);


        if (leftOrRight == currentKickLeftOrRight)
        {
            if (catchCoroutine != null)
            {
                StopCoroutine(catchCoroutine);
            }
            catchCoroutine = StartCoroutine(CatchCoroutine());
        }
	}

    private IEnumerator CatchCoroutine ()
    {
        // After 0.05 seconds, the catch window lasts 0.25 seconds. During it, the ball must cross
        // downward past the kick point's height between two frames. If the window closes without a
        // crossing, the throw keeps running until its floor check fails the game.
        yield return new WaitForSeconds (0.05f);

        float timer = 0.25f;

        float ballPreviousPosition = ball.transform.position.y;
        while (timer > 0.0f)
        {
            float ballCurrentPosition = ball.transform.position.y;
            yield return null;
            if (ballCurrentPosition <= kicks[currentKickNumber].kickPoints[currentKickLeftOrRight].position.y)
            {
                if (ballPreviousPosition > kicks[currentKickNumber].kickPoints[currentKickLeftOrRight].position.y)
                {
                    ball.transform.position = kicks[currentKickNumber].kickPoints[currentKickLeftOrRight].position;
                    NextMove();
                    break;
                }
            }
            ballPreviousPosition = ballCurrentPosition;
            timer -= Time.deltaTime;
        }
    }

    private void ThrowBall (Vector3 targetPosition) {
        if (throwCoroutine != null)
        {
            StopCoroutine(throwCoroutine);
        }
        throwCoroutine = StartCoroutine(ThrowCoroutine(targetPosition));
        
	}

    /// <summary>
    /// The apex is at least 1 unit above the start and 2.5 above the target. Rise time is t1 =
    /// sqrt(2·h1/g) and fall time t2 = sqrt(2·h2/g). The initial vertical speed is g·t1, and the
    /// horizontal speed covers the x distance in t1+t2. For example, start and target at y 0 give
    /// an apex of 2.5, t1 = t2 ≈ 0.408 s and vy ≈ 12.25.
    /// </summary>
    private IEnumerator ThrowCoroutine(Vector3 targetPosition)
    {
        Vector3 startPosition = ball.transform.position;
        Vector3 topPosition = Vector3.zero;
        float y1 = startPosition.y + 1.0f;
        float y2 = targetPosition.y + 2.5f;
        topPosition.y = Mathf.Max(y1, y2);

        ballVelocity = Vector3.zero;

        float h1 = topPosition.y - startPosition.y;
        float t1 = Mathf.Sqrt(2 * h1 / g);
        ballVelocity.y = t1 * g;

        float h2 = topPosition.y - targetPosition.y;
        float t2 = Mathf.Sqrt(2 * h2 / g);

        float t = t1 + t2;

        topPosition.x = Mathf.Lerp(startPosition.x, targetPosition.x, t1 / t);
        ballVelocity.x = (targetPosition.x - startPosition.x) / t;

        // A random spin of up to 300 degrees per second either way.
        ballAngularVelocity = Random.Range(-300.0f, 300.0f);

        while(true)
        {
            ball.transform.position += ballVelocity * Time.deltaTime;
            ballVelocity.y -= g * Time.deltaTime;

            rotateBone.Rotation += ballAngularVelocity * Time.deltaTime;

            // Dropping below -2.4 while descending ends the game and this coroutine.
            if (ball.transform.position.y < -2.4f && ballVelocity.y < 0.0f)
            {
                Fail();
                break;
            }

            yield return null;

        }
    }

    /// <summary>
    /// Read each frame by FootballHud.
    /// </summary>
    public FootballState GetState()
    {
        return currentState;
    }

    public float GetBalancePosition()
    {
        return currentBalanceBallPosition;
    }

    private void Fail()
    {
        currentState = FootballState.FS_BallDropped;
        StartCoroutine(DropCoroutine());

        // The HUD shows "new record" only when the score strictly beats the stored best, and the
        // stored value becomes the larger of the two.
        int oldRecord = PlayerPrefs.HasKey("footballScore") ? PlayerPrefs.GetInt("footballScore") : 0;
        if (score > oldRecord)
        {
            hud.Fail("new record");
        }
        else
        {
            hud.Fail("best: " + oldRecord.ToString());
        }
        PlayerPrefs.SetInt("footballScore", Mathf.Max(score, oldRecord));
    }

    private IEnumerator DropCoroutine()
    {
        float timer = 2.0f;
        while (timer > 0.0f)
        {
            yield return null;
            ball.transform.position += ballVelocity * Time.deltaTime;
            ballVelocity.y -= g * Time.deltaTime;

            rotateBone.Rotation += ballAngularVelocity * Time.deltaTime;

            if (ball.transform.position.y < -2.5f)
            {
                // Below the -2.5 floor, the ball is mirrored above it by the overshoot, and each
                // velocity is halved, with the vertical one reversed. For example, y -2.7 becomes
                // -2.3 and vy -10 becomes 5.
                ball.transform.position = new Vector3(ball.transform.position.x, -2.5f - (ball.transform.position.y + 2.5f), ball.transform.position.z);
                ballVelocity.x *= 0.5f;
                ballVelocity.y *= -0.5f;
                ballAngularVelocity *= 0.5f;
            }

            timer -= Time.deltaTime;
        }

        // Reloading the active scene resets the whole game.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public int GetScore()
    {
        return score;
    }
}
