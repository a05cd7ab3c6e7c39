/*
 * Asset holding an animation index plus a speed, time offset and time-to-speed value for each of
 * three phases: pre-jump, jump and landing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "JumpAnimationData", menuName = "Create JumpAnimationData")]
public class JumpAnimationData : ScriptableObject
{
	public int JumpAnimationIndex;

	public float preJumpSpeed;

	public float preJumpTimeOffset;

	public float timeToPreJumpSpeed;

	public float jumpSpeed;

	public float jumpTimeOffset;

	public float timeToJumpSpeed;

	public float landJumpSpeed;

	public float landJumpTimeOffset;

	public float timeToLandJumpSpeed;
}
