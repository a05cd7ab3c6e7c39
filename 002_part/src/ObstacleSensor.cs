/*
 * Reports each obstacle this trigger enters to the course, which decides whether it counts as the
 * next jump.
 */
using UnityEngine;

public class ObstacleSensor : MonoBehaviour 
{

	void OnTriggerEnter(Collider other)
	{
		Obstacle facedObstacle = other.GetComponentInParent<Obstacle>();
		if (facedObstacle != null && ObstacleCourse.Instance != null)
		{
			ObstacleCourse.Instance.TryJump(facedObstacle);
		}
	}
}
