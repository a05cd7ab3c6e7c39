/*
 * Pushes any rigidbody the player hits, first making it non-kinematic. The push runs along the
 * player's forward with strength multiplier times speed, at least minForce, split evenly over the
 * contact points: speed 8 with 4 contacts gives 2 per point.
 */
using UnityEngine;

public class PlayerCollisionBehaviour : MonoBehaviour 
{
	public static readonly int PlayerCollisionLayer = 14;

	public PlayerController pController;
	public float multiplier = 1;
	public float minForce = 1;

	void OnCollisionEnter(Collision collision)
	{
		Rigidbody otherBody = collision.rigidbody;
		
		if (otherBody != null)
		{
			otherBody.isKinematic = false;
			Vector3 forceToAdd = multiplier * pController.transform.forward * Mathf.Clamp(pController.CurrentSpeed, minForce, float.MaxValue)
				/ collision.contacts.Length;
			foreach (ContactPoint contactPoint in collision.contacts)
			{
				otherBody.AddForceAtPosition(forceToAdd, contactPoint.point);
			}
		}
	}
}
