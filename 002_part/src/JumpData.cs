/*
 * Asset linking one JumpAnimationData to a pre-jump auto speed, a jump distance range and a
 * compensation value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "JumpData", menuName = "Create JumpData")]
public class JumpData : ScriptableObject
{
	public JumpAnimationData jumpAnimationData;

	public float preJumpAutoSpeed;

	public float closestJumpDistance;

	public float furthestJumpDistance;

	public float closestJumpAnimationCompensation = 0.2f;
}
