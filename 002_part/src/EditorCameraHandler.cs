/*
 * Pans, turns in fixed steps and zooms the object that carries the camera option targets, and
 * forwards zoom and view changes to PlayerCamera. Move turns input to match the parent's flat
 * heading, scales it by zoom level and keeps the result inside a box. After input stops,
 * LateUpdate keeps replaying a shrinking last change to give inertia. While
 * playerCamera.AnimatingTargetChange is true, panning and turning are ignored. Move reads
 * currentCamOptions, which stays null until SetVerticalView runs.
 */
using UnityEngine;

public class EditorCameraHandler : MonoBehaviour
{
    public Vector3 CameraMovementExtent;
    public float moveSpeed = 10;
    public float zoomSpeed = 10;
    public float friction = 100;
    public float minFriction = 0.05f;

    [Range(1, 16)]
    public int possibleRotations = 8;

    public PlayerCamera playerCamera;

    public CameraOptions normalCamOptions;
    public CameraOptions orderingCamOptions;

    public GameObject cameraOptionsParent;

    /// <summary>
    /// Index of the current yaw step, from 0 to possibleRotations minus 1.
    /// </summary>
    private int currentRotation;

    private Vector3 flatForward;
    private Vector3 lastChange;

    private CameraOptions currentCamOptions;
    private bool flagForInertia;

    private void Awake()
    {
        cameraOptionsParent.transform.rotation = Quaternion.Euler(cameraOptionsParent.transform.eulerAngles.x, (360f / possibleRotations) * currentRotation, cameraOptionsParent.transform.eulerAngles.z);
    }

    private void LateUpdate()
    {
        if (flagForInertia)
        {
            // The step is the magnitude times friction times deltaTime, but never less than
            // minFriction times friction times deltaTime. For example, with the defaults and a
            // deltaTime of 0.005, a change of 1 shrinks to 0.5.
            lastChange = Vector3.MoveTowards(lastChange, Vector3.zero, Mathf.Clamp(lastChange.magnitude, minFriction, float.PositiveInfinity) * friction * Time.deltaTime);
            Move(lastChange);
        }
        // This is set after Move because the public Move clears the flag. Input given during
        // Update therefore skips inertia for that frame only.
        flagForInertia = true;
    }

    private void Move(Vector3 change, bool isControlling)
    {
        if (!playerCamera.AnimatingTargetChange)
        {
            lastChange = change;
            flagForInertia = !isControlling;
            flatForward.x = cameraOptionsParent.transform.forward.x;
            flatForward.z = cameraOptionsParent.transform.forward.z;
            flatForward.y = 0;
            // Panning slows as the camera comes closer. For example, at a distance of 1.1 with
            // MaxDistance 2.2, the speed is halved.
            float zoomFactorForSpeed = playerCamera.CurrentTargetDistance / currentCamOptions.CamOptions.MaxDistance;
            // The look rotation is built from the flat forward vector, so input x and z follow the
            // parent's yaw and ignore its pitch.
            change = Quaternion.LookRotation(flatForward, Vector3.up) * change * moveSpeed * Time.deltaTime * zoomFactorForSpeed;
            Vector3 endPos = cameraOptionsParent.transform.position + change;
            // The box is centred on the world origin, with half-sizes taken from
            // CameraMovementExtent.
            endPos.x = Mathf.Clamp(endPos.x, -CameraMovementExtent.x, CameraMovementExtent.x);
            endPos.y = Mathf.Clamp(endPos.y, -CameraMovementExtent.y, CameraMovementExtent.y);
            endPos.z = Mathf.Clamp(endPos.z, -CameraMovementExtent.z, CameraMovementExtent.z);
            cameraOptionsParent.transform.position = endPos;
        }
    }

    public void Rotate(bool direction)
    {
        if (!playerCamera.AnimatingTargetChange)
        {
            // The index wraps at both ends. For example, with 8 steps, going back from 0 gives -1,
            // which becomes 7, a yaw of 315 degrees.
            currentRotation += direction ? 1 : -1;
            if (currentRotation < 0)
                currentRotation = possibleRotations + currentRotation;
            if (currentRotation >= possibleRotations)
                currentRotation = currentRotation - possibleRotations;
            cameraOptionsParent.transform.rotation = Quaternion.Euler(cameraOptionsParent.transform.eulerAngles.x, (360f / possibleRotations) * currentRotation, cameraOptionsParent.transform.eulerAngles.z);
        }
    }

    public void Move(Vector3 change)
    {
        Move(change, true);
    }

    public void SetMaxDistance()
    {
        playerCamera.SetDistanceDirect(float.PositiveInfinity);
    }

    public void Zoom(float zoom)
    {
        if (!playerCamera.AnimatingTargetChange)
        {
            // The scroll amount is scaled by zoomSpeed and passed as a distance change.
            playerCamera.UpdateFromController(targetDistanceDelta: zoom * zoomSpeed);
        }
        else
        {
            //when in the animation keep free look
            playerCamera.UpdateFromController();
        }
    }

    public void SetVerticalView(bool view, bool animateChange = true)
    {
        // True selects the ordering options and false the normal ones.
        currentCamOptions = view ? orderingCamOptions : normalCamOptions;
        playerCamera.UpdateFromController(animateChange: animateChange);
        playerCamera.SetControlOptions(currentCamOptions);
    }
}
