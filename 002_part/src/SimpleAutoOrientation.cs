/*
 * Each LateUpdate, turns the object to the main camera's yaw, keeping its own pitch and roll.
 */
using UnityEngine;

public class SimpleAutoOrientation : MonoBehaviour
{
	private void LateUpdate()
	{
		base.transform.rotation = Quaternion.Euler(base.transform.eulerAngles.x, Camera.main.transform.eulerAngles.y, base.transform.eulerAngles.z);
	}
}
