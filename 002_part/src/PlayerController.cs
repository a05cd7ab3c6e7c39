using System.Collections;
using UnityEngine;

/// <summary>
/// The ridden horse. It moves itself on its ground height each physics step from the Controller's
/// input (or the override the course sets), drives the HorseAnimator, and carries its own jumps:
/// the arc lifts the whole horse, colliders included, and reports the landing the way the
/// animation event does.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public static readonly int playerCollisionLayer = PlayerCollisionBehaviour.PlayerCollisionLayer;

	public float maxSpeed = 8f;

	/// <summary>
	/// Speed changes in m/s per second: gaining speed, slowing with no move input, and braking.
	/// </summary>
	public float acceleration = 4f;
	public float deceleration = 3f;
	public float brakeDeceleration = 10f;

	/// <summary>
	/// Degrees per second at a full turn input.
	/// </summary>
	public float turnSpeed = 90f;

	/// <summary>
	/// The arc's height where it passes the obstacle's closest and furthest jump distances. The arc
	/// lands closest + furthest past the take-off and is higher than this only between them, so a
	/// bar of this height is cleared only from a take-off inside the jump distances.
	/// </summary>
	public float jumpClearance = 1.5f;

	public float courseEndAnimationTime = 3f;

	public CameraOptions cameraOptions;

	private Controller controller;
	private ObstacleLookAhead lookAhead;
	private float groundHeight;

	private bool controlOverride;
	private float overrideMove;
	private float overrideTurn;
	private bool overrideJump;

	private JumpData jumpData;
	private float jumpedDistance;
	private float jumpTime;

	public CameraOptions CamOptions
	{
		get { return cameraOptions; }
	}

	public HorseAnimator HAnimator { get; private set; }

	/// <summary>
	/// Metres per second along the horse's forward direction.
	/// </summary>
	public float CurrentSpeed { get; private set; }

	public int BrakeInputs
	{
		get { return controller.BrakeInputs; }
	}

	public bool IsAnimatingCourseEnd { get; private set; }

	void Awake()
	{
		HAnimator = GetComponentInChildren<HorseAnimator>();
		lookAhead = GetComponentInChildren<ObstacleLookAhead>();
	}

	/// <summary>
	/// Called once the horse stands at the spawn: its height there is the ground it rides on.
	/// </summary>
	public void Initialize(Controller controller, ParticleSystem hoofParticles)
	{
		this.controller = controller;
		controller.ResetBrakeInputsCount();
		groundHeight = transform.position.y;

		foreach (HorseFootEffects foot in GetComponentsInChildren<HorseFootEffects>())
		{
			foot.Initialize(hoofParticles);
		}
	}

	/// <summary>
	/// Replaces the player's input from now on; a move of -1 brakes like the brake input.
	/// </summary>
	public void SetControlOverride(float move, float turn, bool jump)
	{
		controlOverride = true;
		overrideMove = move;
		overrideTurn = turn;
		overrideJump = jump;
	}

	/// <summary>
	/// IsAnimatingCourseEnd stays set for courseEndAnimationTime.
	/// </summary>
	public void RunCourseEndAnimation()
	{
		IsAnimatingCourseEnd = true;
		HAnimator.SetCourseEndIdle();
		StartCoroutine(CourseEndAnimation());
	}

	IEnumerator CourseEndAnimation()
	{
		yield return new WaitForSeconds(courseEndAnimationTime);
		IsAnimatingCourseEnd = false;
	}

	void FixedUpdate()
	{
		float move = controlOverride ? overrideMove : controller.Move;
		float turn = controlOverride ? overrideTurn : controller.Turn;
		// Reading Jump consumes the press, so a press in the air is dropped.
		bool jump = controlOverride ? overrideJump : controller.Jump;
		float height = 0f;

		if (jumpData != null)
		{
			height = JumpUpdate();
		}
		else
		{
			if (move > 0f)
			{
				CurrentSpeed = Mathf.MoveTowards(CurrentSpeed, maxSpeed * move, acceleration * Time.deltaTime);
			}
			else
			{
				CurrentSpeed = Mathf.MoveTowards(CurrentSpeed, 0f, (move < 0f ? brakeDeceleration : deceleration) * Time.deltaTime);
			}

			transform.Rotate(Vector3.up * (turn * turnSpeed * Time.deltaTime));

			HAnimator.SetSpeed(CurrentSpeed);
			HAnimator.SetTurn(turn);
			HAnimator.SetBrake(move < 0f);

			// A jump starts only towards the obstacle's forward, its jump direction.
			Obstacle facingObstacle = lookAhead.FacingObstacle;
			if (jump && facingObstacle != null && Vector3.Dot(transform.forward, facingObstacle.transform.forward) >= facingObstacle.MinAllowedDot)
			{
				StartJump(facingObstacle.jumpData);
			}
		}

		Vector3 position = transform.position + transform.forward * (CurrentSpeed * Time.deltaTime);
		position.y = groundHeight + height;
		transform.position = position;

		// The take-off marker follows the next obstacle only while the horse can still take off.
		Obstacle facing = lookAhead.FacingObstacle;
		bool showJumpPoint = jumpData == null && facing != null && facing == ObstacleCourse.Instance.NextObstacle;
		JumpIndicator.SetFade(!showJumpPoint);
		if (showJumpPoint)
		{
			// Below 0 the take-off point is still ahead, above 1 it is behind.
			float value = lookAhead.JumpPointNormalized;
			JumpIndicator.SetValue(value, value < 0f ? JumpIndicator.JumpIndicatorValidity.Uncertain :
				value <= 1f ? JumpIndicator.JumpIndicatorValidity.Pass : JumpIndicator.JumpIndicatorValidity.Fail);
		}
	}

	/// <summary>
	/// A jump from a slower pace is carried at the obstacle's pre-jump speed; the speed then holds
	/// until the landing.
	/// </summary>
	void StartJump(JumpData data)
	{
		jumpData = data;
		jumpedDistance = 0f;
		jumpTime = 0f;
		CurrentSpeed = Mathf.Max(CurrentSpeed, data.preJumpAutoSpeed);
		HAnimator.SetJump(data.jumpAnimationData.JumpAnimationIndex);
	}

	/// <summary>
	/// Returns the arc's height over the ground for the distance covered since the take-off, a
	/// parabola through the closest and furthest jump distances at jumpClearance. E.g. closest 2,
	/// furthest 6 and clearance 1.5 give 1.5 at 2 m and 6 m, 2 at 4 m and the landing at 8 m.
	/// </summary>
	float JumpUpdate()
	{
		jumpedDistance += CurrentSpeed * Time.deltaTime;
		jumpTime += Time.deltaTime;

		JumpAnimationData anim = jumpData.jumpAnimationData;
		float speed = JumpPhase(1f, anim.preJumpSpeed, jumpTime - anim.preJumpTimeOffset, anim.timeToPreJumpSpeed);
		speed = JumpPhase(speed, anim.jumpSpeed, jumpTime - anim.jumpTimeOffset, anim.timeToJumpSpeed);
		speed = JumpPhase(speed, anim.landJumpSpeed, jumpTime - anim.landJumpTimeOffset, anim.timeToLandJumpSpeed);
		HAnimator.SetJumpAnimationSpeed(speed);

		float closest = jumpData.closestJumpDistance;
		float furthest = jumpData.furthestJumpDistance;
		float length = closest + furthest;
		if (jumpedDistance < length)
		{
			return jumpClearance * jumpedDistance * (length - jumpedDistance) / (closest * furthest);
		}

		// Landing runs HorseAnimator's own animation event handler.
		jumpData = null;
		HAnimator.gameObject.SendMessage("OnLand", anim.JumpAnimationIndex);
		return 0f;
	}

	/// <summary>
	/// The jump animation's speed in one phase: from the phase's start it goes from the earlier
	/// speed to its own over timeToSpeed seconds.
	/// </summary>
	static float JumpPhase(float speed, float phaseSpeed, float phaseTime, float timeToSpeed)
	{
		if (phaseTime < 0f)
		{
			return speed;
		}
		return timeToSpeed > 0f ? Mathf.Lerp(speed, phaseSpeed, phaseTime / timeToSpeed) : phaseSpeed;
	}
}
