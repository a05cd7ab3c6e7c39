/*
 * Each physics step casts a ray forward from one unit above this object to find the obstacle
 * ahead, and records where and how far away it was hit. It also turns a guide arrow toward the
 * course's next obstacle. When the obstacle ahead is the expected one, it works out where the
 * player stands within that obstacle's jump window.
 */
using UnityEngine;

public class ObstacleLookAhead : MonoBehaviour 
{
	public LayerMask ObstacleLayer;
	public LayerMask GroundLayer;

	public float LookAheadDistance = 20;
	
	public Obstacle FacingObstacle
	{
		get; private set;
	}

	public GameObject obstacleArrow;
	public PlayerController playerController;

	public float JumpPointNormalized
	{
		get; private set;
	}

	public float FacingObstacleDistance
	{
		get; private set;
	}

	public Vector3 ObstacleHitPosition
	{
		get;
		private set;
	}

	void FixedUpdate() 
	{
		Vector3 pos = this.transform.position + Vector3.up;
		RaycastHit hit;
		FacingObstacleDistance = 0;
		
		// Trigger colliders are included, so trigger-only obstacle parts are also seen.
		if (Physics.Raycast(pos, this.transform.forward, out hit, LookAheadDistance, ObstacleLayer.value, QueryTriggerInteraction.Collide))
		{
			FacingObstacle = hit.collider.GetComponentInParent<Obstacle>();
			
			if (FacingObstacle != null)
			{
				ObstacleHitPosition = hit.point;
				FacingObstacleDistance = (hit.point - pos).magnitude;
				Debug.DrawLine(pos, hit.point);
			}
		}
		else
		{
			FacingObstacle = null;
		}
		
		if (ObstacleCourse.Instance != null)
		{
			Obstacle nextObstacle = ObstacleCourse.Instance.NextObstacle;
			if (nextObstacle != null)
			{
				if (obstacleArrow.activeSelf == false)
				{
					obstacleArrow.gameObject.SetActive(true);
				}

				Vector3 direction = (nextObstacle.transform.position - obstacleArrow.transform.position).normalized;
				// y is zeroed so the arrow only turns horizontally.
				direction.Set(direction.x, 0, direction.z);
				
				obstacleArrow.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
			else if (obstacleArrow.activeSelf == true)
			{
				obstacleArrow.gameObject.SetActive(false);
			}
		}
		
		if (FacingObstacle != null && ObstacleCourse.Instance != null && FacingObstacle == ObstacleCourse.Instance.NextObstacle)
		{
			float closestJumpPoint = FacingObstacle.jumpData.closestJumpDistance;
			float furthestJumpPoint = FacingObstacle.jumpData.furthestJumpDistance;
			float distanceToTarget = (pos - hit.point).magnitude;
			
			// This is not recomputed mid-jump, so the value taken at takeoff holds until landing.
			if (!playerController.HAnimator.IsInJumpAnimation ||
			    playerController.HAnimator.IsLanded)
			{
				// The result is 0 at furthestJumpDistance and 1 at closestJumpDistance. With 6 and
				// 2, standing 4 away gives 0.5; positions outside the window give values outside 0
				// to 1.
				JumpPointNormalized = (furthestJumpPoint - distanceToTarget) / 
					(furthestJumpPoint - closestJumpPoint);
			}
		}
	}
}
