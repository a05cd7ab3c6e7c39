/*
 * Spins AnimObject every frame by Rotation degrees per second.
 */
using UnityEngine;

public class SimpleRotationAnimator : MonoBehaviour
{
	public GameObject AnimObject;

	public Vector3 Rotation;

	private void Update()
	{
		AnimObject.transform.Rotate(Rotation * Time.deltaTime);
	}
}
