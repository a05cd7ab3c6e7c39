/*
 * A water part that uses no physics. Entering it on the player layer plays its sound every time
 * and flags the owning obstacle's error once.
 */
using UnityEngine;

public class ObstacleWater : ObstaclePiece 
{
	public override void Init(Obstacle pieceOwner, bool enablePhysics)
	{
		owner = pieceOwner;
	}

	protected override void OnCollisionEnter(Collision collision)
	{
	}

	protected void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == PlayerController.playerCollisionLayer)
		{
			if (onHitSound != null)
			{
				onHitSound.Play();
			}
			
			if (!owner.IsInError)
			{
				owner.SetErrorState();
				
				CourseErrors.AddObstaclePieceError();
			}
		}
	}
}
