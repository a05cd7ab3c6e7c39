/*
 * Drives the horse-care Animator. It sets the care type integer (treat, brush, stroke or -1 for
 * reset), the treat-eating flag and the selected flag. In Update, while the plain Idle state is
 * active, it triggers timed extra idle animations. In LateUpdate, after animation, it turns two
 * neck bones toward a look-at point, with a weight that eases toward the target set by SetLookAt.
 * Selection turns extra idles off through allowExtraIdle, which LateUpdate copies into the
 * animator.
 */
using System;
using UnityEngine;

public class HorseCareAnimatorController : MonoBehaviour
{
	[Serializable]
	public class IdleAnimationInterval
	{
		public float interval;

		public float startOffset;

		[HideInInspector]
		public float lastExecutionTime;
	}

	public delegate void OnTreatEatDelegate();

	public Transform neckTransform0;

	public Transform neckTransform1;

	public Vector3 neck0RotationOffset;

	public Vector3 nexk1RotationOffset;

	public float lookAtWeightAdaptationSpeed;

	public IdleAnimationInterval[] additionalIdleIntervals;

	private Animator animator;

	private Vector3 lookAtPosition;

	private float targetLookAtWeight;

	private float currentLookAtWeight;

	private int horseCareTypeHash;

	private int horseSelectedIdleHash;

	private int horseExtraIdleTriggerHash;

	private int horseExtraIdleTypeHash;

	private int horseExtraIdleEnableHash;

	private int eatTreatHash;

	private int treatEatStateHash;

	private int treatIdleStateHash;

	private int horseIdleStateHash;

	private int horseCareIdleStateHash;

	private bool allowExtraIdle;

	/// <summary>
	/// Care type values written to "HorseCareType". -1 clears any care state.
	/// </summary>
	private const int horseCareReset = -1;

	private const int horseCareTreat = 0;

	private const int horseCareBrush = 1;

	private const int horseCareStroke = 2;

	public event OnTreatEatDelegate TreatEaten;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		horseExtraIdleEnableHash = Animator.StringToHash("AllowExtraIdle");
		horseExtraIdleTriggerHash = Animator.StringToHash("PlayExtraIdle");
		horseExtraIdleTypeHash = Animator.StringToHash("ExtraIdleType");
		horseCareTypeHash = Animator.StringToHash("HorseCareType");
		eatTreatHash = Animator.StringToHash("EatTreat");
		treatEatStateHash = Animator.StringToHash("TreatOut");
		treatIdleStateHash = Animator.StringToHash("TreatIdle");
		horseIdleStateHash = Animator.StringToHash("Idle");
		horseCareIdleStateHash = Animator.StringToHash("CareIdle");
		horseSelectedIdleHash = Animator.StringToHash("Selected");
		ResetHorseCareType();
		allowExtraIdle = true;
		for (int i = 0; i < additionalIdleIntervals.Length; i++)
		{
			IdleAnimationInterval idleAnimationInterval = additionalIdleIntervals[i];
			idleAnimationInterval.lastExecutionTime = Time.realtimeSinceStartup - idleAnimationInterval.startOffset;
		}
	}

	private void Update()
	{
		// Extra idles start only from plain Idle, outside a transition, and while the trigger is
		// not already pending.
		if (!IsIdle() || animator.IsInTransition(0) || animator.GetBool(horseExtraIdleTriggerHash))
		{
			return;
		}
		int extraIdleType = 0;
		IdleAnimationInterval chosenInterval = null;
		for (int i = 0; i < additionalIdleIntervals.Length; i++)
		{
			IdleAnimationInterval candidateInterval = additionalIdleIntervals[i];
			float elapsed = Time.realtimeSinceStartup - candidateInterval.lastExecutionTime;
			// Among overdue entries, picks the one that ran longest ago, and its index becomes
			// ExtraIdleType. For example, with entries 1 and 2 overdue and last run 10 s and 5 s
			// ago, entry 1 wins.
			if (elapsed > candidateInterval.interval && (chosenInterval == null || candidateInterval.lastExecutionTime < chosenInterval.lastExecutionTime))
			{
				chosenInterval = candidateInterval;
				extraIdleType = i;
			}
		}
		if (chosenInterval != null)
		{
			chosenInterval.lastExecutionTime = Time.realtimeSinceStartup;
			animator.SetInteger(horseExtraIdleTypeHash, extraIdleType);
			animator.SetTrigger(horseExtraIdleTriggerHash);
		}
	}

	private void LateUpdate()
	{
		// The animator parameter is written only when it differs from allowExtraIdle.
		if (animator.GetBool(horseExtraIdleEnableHash) != allowExtraIdle)
		{
			animator.SetBool(horseExtraIdleEnableHash, allowExtraIdle);
		}
		// The step grows with the remaining gap, so the weight moves fast when far from its target
		// and slows near it. The 0.01 keeps it from stalling. With speed 2, dt 0.02 and a gap of
		// 1, the step is 2 × 0.02 × 1.01 = 0.0404.
		currentLookAtWeight = Mathf.MoveTowards(currentLookAtWeight, targetLookAtWeight, lookAtWeightAdaptationSpeed * Time.deltaTime * (Mathf.Abs(currentLookAtWeight - targetLookAtWeight) + 0.01f));
		// At zero weight the animated neck pose is left as it is.
		if (!(currentLookAtWeight <= Mathf.Epsilon))
		{
			// Aims each bone at the target, keeps its X and Y angles plus offsets, and replaces
			// roll with the offset's Z alone. neck0 blends with half the weight and neck1 with the
			// full weight. Doing this in LateUpdate overrides the Animator's pose for the frame.
			Quaternion neck0Rotation = Quaternion.LookRotation(-(neckTransform0.position - lookAtPosition).normalized, neckTransform0.up);
			neck0Rotation = Quaternion.Euler(neck0Rotation.eulerAngles.x + neck0RotationOffset.x, neck0Rotation.eulerAngles.y + neck0RotationOffset.y, neck0RotationOffset.z);
			neck0Rotation = Quaternion.Lerp(neckTransform0.rotation, neck0Rotation, 0.5f * currentLookAtWeight);
			neckTransform0.rotation = neck0Rotation;
			Quaternion neck1Rotation = Quaternion.LookRotation(-(neckTransform1.position - lookAtPosition).normalized, neckTransform1.up);
			neck1Rotation = Quaternion.Euler(neck1Rotation.eulerAngles.x + nexk1RotationOffset.x, neck1Rotation.eulerAngles.y + nexk1RotationOffset.y, nexk1RotationOffset.z);
			neck1Rotation = Quaternion.Lerp(neckTransform1.rotation, neck1Rotation, currentLookAtWeight);
			neckTransform1.rotation = neck1Rotation;
		}
	}

	public bool IsIdle()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == horseIdleStateHash;
	}

	public bool IsCareIdle()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == horseCareIdleStateHash;
	}

	public bool IsTreatIdle()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == treatIdleStateHash;
	}

	public bool IsEatingApple()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == treatEatStateHash;
	}

	public void ResetHorseCareType()
	{
		animator.SetInteger(horseCareTypeHash, horseCareReset);
	}

	public void SetSelectedState(bool val)
	{
		// A selected horse plays no extra idles.
		allowExtraIdle = !val;
		animator.SetBool(horseSelectedIdleHash, val);
	}

	public void SetAppleEatState()
	{
		animator.SetInteger(horseCareTypeHash, horseCareTreat);
	}

	public void SetBrushState()
	{
		animator.SetInteger(horseCareTypeHash, horseCareBrush);
	}

	public void SetStrokeState()
	{
		animator.SetInteger(horseCareTypeHash, horseCareStroke);
	}

	public void EatApple()
	{
		animator.SetBool(eatTreatHash, true);
	}

	public void StopEatApple()
	{
		animator.SetBool(eatTreatHash, false);
	}

	public void SetLookAt(bool enable)
	{
		targetLookAtWeight = ((!enable) ? 0f : 1f);
	}

	public void SetLookAtPosition(Vector3 worldPosition)
	{
		lookAtPosition = worldPosition;
	}

	public void OnTreatEat()
	{
		if (this.TreatEaten != null)
		{
			this.TreatEaten();
		}
	}
}
