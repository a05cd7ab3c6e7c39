/*
 * Drives the horse Animator through parameter hashes cached in Awake, and it tracks whether the
 * horse has landed. SetJump clears IsLanded and OnLand sets it again. FootHit passes hoof contacts
 * on to OnFootHit subscribers, at most once per foot per minTimeBetweenFootEvents.
 */
using UnityEngine;

public class HorseAnimator : MonoBehaviour
{
	public delegate void FootHitDelegate(int footId);

	public float minTimeBetweenFootEvents = 0.5f;

	public AudioSource landingSound;

	public Animator CameraAnimator;

	private Animator hAnimator;

	private int speedHash;

	private int turnHash;

	private int jumpHash;

	private int jumpInterruptHash;

	private int jumpTypeHash;

	private int jumpAnimSpeedHash;

	private int brakeHash;

	private int courseEndIdleHash;

	private float[] footHitTimes;

	/// <summary>
	/// True if the current state or the state being blended into on layer 0 is tagged "JumpState",
	/// so a jump counts even during its transitions.
	/// </summary>
	public bool IsInJumpAnimation
	{
		get
		{
			AnimatorStateInfo currentAnimatorStateInfo = hAnimator.GetCurrentAnimatorStateInfo(0);
			AnimatorStateInfo nextAnimatorStateInfo = hAnimator.GetNextAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.IsTag("JumpState") || nextAnimatorStateInfo.IsTag("JumpState"))
			{
				return true;
			}
			return false;
		}
	}

	public bool IsLanded { get; private set; }

	public event FootHitDelegate OnFootHit;

	private void Awake()
	{
		// One slot per foot, so footId values outside 0 to 3 fall outside the array.
		footHitTimes = new float[4];
		hAnimator = GetComponent<Animator>();
		speedHash = Animator.StringToHash("Speed");
		turnHash = Animator.StringToHash("Turn");
		jumpHash = Animator.StringToHash("Jump");
		jumpInterruptHash = Animator.StringToHash("InterruptJump");
		jumpAnimSpeedHash = Animator.StringToHash("JumpAnimationSpeed");
		jumpTypeHash = Animator.StringToHash("JumpType");
		brakeHash = Animator.StringToHash("Brake");
		courseEndIdleHash = Animator.StringToHash("courseendidle");
		IsLanded = true;
	}

	public void SetCourseEndIdle()
	{
		hAnimator.SetTrigger(courseEndIdleHash);
	}

	public void SetJumpAnimationSpeed(float speed)
	{
		hAnimator.SetFloat(jumpAnimSpeedHash, speed);
	}

	public void SetSpeed(float speed)
	{
		hAnimator.SetFloat(speedHash, speed);
	}

	public void SetBrake(bool brake)
	{
		hAnimator.SetBool(brakeHash, brake);
	}

	public void SetTurn(float turn)
	{
		hAnimator.SetFloat(turnHash, turn);
	}

	public void SetJump(int jumpType)
	{
		// A jump started during a jump first fires the interrupt trigger, then sets the type and
		// jump trigger.
		if (IsInJumpAnimation)
		{
			hAnimator.SetTrigger(jumpInterruptHash);
		}
		hAnimator.SetInteger(jumpTypeHash, jumpType);
		hAnimator.SetTrigger(jumpHash);
		IsLanded = false;
	}

	private void FootHit(int footId)
	{
		// Throttles per foot using real time, so the timing ignores timeScale. With 0.5 s, hits at
		// 1.0 s and 1.3 s give one event. Slots start at 0, so no event fires until 0.5 s after
		// startup.
		if (Time.realtimeSinceStartup - footHitTimes[footId] > minTimeBetweenFootEvents)
		{
			footHitTimes[footId] = Time.realtimeSinceStartup;
			if (this.OnFootHit != null)
			{
				this.OnFootHit(footId);
			}
		}
	}

	private void OnLand(int jumpType)
	{
		IsLanded = true;
		// Resets any speed set by SetJumpAnimationSpeed back to normal playback.
		SetJumpAnimationSpeed(1f);
		landingSound.Play();
	}
}
