/*
 * Spins the CameraOptions object around world Y at rotationSpeed degrees per second while sliding
 * it between end0 and end1 along a sine of its angle. With the defaults, the sine of 180 degrees
 * puts it midway.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour
{
    public Transform end0;
    public Transform end1;
    public CameraOptions cameraTarget;
    public float rotationSpeed;
    public float startRotation = 90;
    public float offset = 90;

    float currentRotation;

    void Start()
    {
        cameraTarget.transform.rotation = Quaternion.Euler(0, startRotation, 0);
        currentRotation = startRotation;
    }

    void Update()
    {
        currentRotation += Time.deltaTime * rotationSpeed;
        cameraTarget.transform.rotation = Quaternion.Euler(0, currentRotation, 0);
        // Reading the angle back keeps currentRotation within 0 to 360.
        currentRotation = cameraTarget.transform.eulerAngles.y;

        //main spin code
        cameraTarget.transform.position = Vector3.Lerp(end0.position, end1.position, (Mathf.Sin((currentRotation + offset) * Mathf.Deg2Rad) + 1) / 2);
    }
}
