/*
 * Puts the owning obstacle into its error state and records one course error when the player's
 * collision layer hits this piece.
 */
using UnityEngine;

public class ErrorOnHitPiece : ObstaclePiece
{
	protected override void OnCollisionEnter(Collision collision)
	{
		if (!owner.IsInError && collision.collider.gameObject.layer == PlayerController.playerCollisionLayer)
		{
			owner.SetErrorState();
			CourseErrors.AddObstaclePieceError();
		}
	}
}
