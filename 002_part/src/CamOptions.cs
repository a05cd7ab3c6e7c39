/*
 * Holds the serializable settings for an orbital camera: which transforms to aim at and follow,
 * rotation and position offsets, per-axis follow flags, smoothing times, field of view rules,
 * angle and distance limits, and two animation curves. ValidateOptions checks these fields and
 * repairs most problems in place by writing new values back into them. The CameraOptions component
 * calls it from OnValidate when its CheckOptions box is ticked, then clears the box. It returns
 * false only when Target is missing, and in that case it corrects nothing else.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity save this plain class and show it as a nested block inside a component
/// such as CameraOptions.
/// </summary>
[System.Serializable]
public class CamOptions
{
    [Tooltip("Target for the orbital camera to focus on")]
    public Transform Target;
    /// <summary>
    /// When left empty, ValidateOptions copies Target into this field.
    /// </summary>
    [Tooltip("Target transform for rotation, this is useful when we want to follow a target but we don't want to follow it's rotation, default behaviour would be RotationTarget = OrbitalTarget")]
    public Transform RotationTarget;
    /// <summary>
    /// When left empty, ValidateOptions copies Target into this field.
    /// </summary>
    [Tooltip("The parent of the OrbitalTarget, collision testing will avoid any child of this Transform")]
    public Transform ParentTarget;
    [Tooltip("Needed to poll target velocity in case you want follow by velocity or follow direction")]
    public Rigidbody TargetRbody;

    [Tooltip("When enabled the camera will offset it's rotation by RotationOffset amount")]
    public bool AllowRotationOffset;
    [Tooltip("Rotation offset is used to add a certain amount of rotation on the final follow rotation, this rotation gets added after the camera processed the follow update")]
    public Vector3 RotationOffset;
    [Tooltip("When enabled the camera will offset it's position by PositionOffset amount")]
    public bool AllowPositionOffset;
    [Tooltip("Rotation offset is used to safely add a certain amount of position on the target position without modifying the position of the target itself")]
    public Vector3 PositionOffset;

    [Tooltip("Follow the RotationTarget on the X axis")]
    public bool FollowRotationX = true; //follow target rotations for different reasons
    [Tooltip("Follow the RotationTarget on the Y axis")]
    public bool FollowRotationY = true;
    [Tooltip("Follow the RotationTarget on the Z axis")]
    public bool FollowRotationZ;

    [Tooltip("Each single mouse scroll will change the distance from the target by ScrollStep value")]
    public float ScrollStep = 0.5f; //distance increment amount when mouse scrolled
    [Tooltip("Speed at which the camera will adjust to distance changes")]
    public float DistanceMoveTime = 0.1f; //speed at which we reposition the camera when distance from target changes
    [Tooltip("Speed at which the camera will adjust to mouse look changes")]
    public float RotationMoveTime = 0.05f; //speed at which we reposition the camera when mouse is used to look around the target
    [Tooltip("Automatically follows the target's direction")]
    public bool CamFollowTarget = true; //Camera will automatically move towards targets backward/forward direction, use this alongside with OrbitalTarget speed

    [Tooltip("Speed at which the camera will change the Field of View over time")]
    public float FieldOfViewAnimationTime = 0.1f; //move time for fov when is changed
    [Tooltip("When enabled the camera will change the field of view based on speed. FoV value is calculated from FieldOfViewCurve")]
    public bool FieldOfViewBySpeed = true; //fov change overrides

    [Tooltip("The Default Field of View to use when FieldOfViewBySpeed is not active and OverrideFieldOfView is enabled")]
    public float OverrideFieldOfViewValue = 60;
    [Tooltip("Camera field of view will be overridden by OverrideFieldOfViewValue and if FieldOfViewBySpeed is disabled")]
    public bool OverrideFieldOfView; //direct fov change, useful when camera collisions are enabled (sets a fov that would avoid the use of collision image effects)

    /// <summary>
    /// Per-axis bounds for RotationOffset. The defaults span the full circle on x and z but limit y
    /// to plus or minus 35 degrees.
    /// </summary>
    [Tooltip("Max rotation clamp values for rotation offset")]
    public Vector3 MaxRotationOffset = new Vector3(180, 35, 180); //max rotation offset for x and zeed
    [Tooltip("Min rotation clamp values for rotation offset")]
    public Vector3 MinRotationOffset = new Vector3(-180, -35, -180); //min rotation offset for x and zeed

    /// <summary>
    /// These vertical limits are in degrees. ValidateOptions does not check that the minimum is
    /// below the maximum.
    /// </summary>
    [Tooltip("Maximum vertical angle limit")]
    public float MaxVerticalAngle = 90f;
    [Tooltip("Minimum vertical angle limit")]
    public float MinVerticalAngle = -45;

    [Tooltip("Maximum distance allowed for the camera")]
    public float MaxDistance = 2.2f;
    [Tooltip("Minimum distance allowed for the camera")]
    public float MinDistance = 1f;

    [Tooltip("Allows a different control mode that does not follow the target but from external input")]
    public bool EnableFreeLook;
    [Tooltip("When enabled camera look will be relative to current rotation instead of being absolute world rotation")]
    public bool RelativeFreeLook;
    /// <summary>
    /// These free look limits have no tooltip, default to 0 and are not checked by ValidateOptions.
    /// </summary>
    public float MaxFreeLookHeading;
    public float MinFreeLookHeading;
    public float MaxFreeLookPitch;
    public float MinFreeLookPitch;

    [Tooltip("Only works when CamFollowTarget is on, the camera will interpolate between target direction and rigidbody velocity")]
    public bool CamFollowVelocity;

    [Tooltip("Enabling FollowBySpeed will result in the camera following the target only when current speed is above StartFollowSpeed")]
    public bool FollowBySpeed;
    [Tooltip("Min speed at which the camera will follow the target regardless of which direction the target is going")]
    public float StartFollowSpeed = .5f;

    [Tooltip("Camera animation speed will be in function of the delta angle, a value of 1 is max delta which is 180 degrees")]
    public AnimationCurve CameraAnimationCurve;
    [Tooltip("Set min and max fov in the curve, speed is in Km/h")]
    public AnimationCurve FieldOfViewCurve;

    /// <summary>
    /// Corrects the fields on this instance rather than a copy. The Target check comes first and
    /// returns early, so with no Target every later problem is left unfixed. A true result means
    /// the options are usable, not that nothing was changed.
    /// </summary>
    public bool ValidateOptions()
    {
        if (Target == null) //this is big mistake and system will NOT work, show error
        {
            Debug.LogError("OrbitalTarget is null");
            return false;
        }
        if (RotationTarget == null)
        {
            Debug.LogWarning("RotationTarget is null, setting value to Target");
            RotationTarget = Target;
        }
        if (ParentTarget == null)
        {
            Debug.LogWarning("ParentTarget is null, setting value to Target");
            ParentTarget = Target;
        }
        // A missing Rigidbody only produces warnings; FollowBySpeed and CamFollowVelocity stay on.
        if (TargetRbody == null)
        {
            if (FollowBySpeed)
                Debug.LogWarning("Target Rigidbody is null but FollowBySpeed is turned on, this will not work as speed is polled from Rigidbody");
            if (CamFollowVelocity)
                Debug.LogWarning("Target Rigidbody is null but CamFollowVelocity is turned on, this will not work as speed is polled from Rigidbody");
        }
        // Only MinDistance moves. For example, Min 3 and Max 2.2 become 2.2 and 2.2, leaving a
        // single allowed distance.
        if (MinDistance > MaxDistance)
        {
            Debug.LogWarning("MinDistance is bigger than MaxDistance, clamping value to MaxDistance");
            MinDistance = MaxDistance;
        }
        // Zero is allowed for each of these smoothing times; only negative values are raised to 0.
        if (DistanceMoveTime < 0)
        {
            Debug.LogWarning("DistanceMoveTime is negative, clamping value to 0");
            DistanceMoveTime = 0;
        }
        if (RotationMoveTime < 0)
        {
            Debug.LogWarning("RotationMoveTime is negative, clamping value to 0");
            RotationMoveTime = 0;
        }
        if (FieldOfViewAnimationTime < 0)
        {
            Debug.LogWarning("FieldOfViewAnimationTime is negative, clamping value to 0");
            FieldOfViewAnimationTime = 0;
        }
        // An empty curve is replaced by a single key at time 0 with value 0. A curve whose last
        // key is not at 180 degrees is only reported and left unchanged.
        if (CameraAnimationCurve.keys.Length < 1)
        {
            Debug.LogWarning("CameraAnimationCurve has no curve, creating default");
            CameraAnimationCurve = new AnimationCurve(new Keyframe(0, 0));
        }
        else if (!Mathf.Approximately(CameraAnimationCurve.keys[CameraAnimationCurve.keys.Length - 1].time, 180))
        {
            Debug.LogWarning("CameraAnimationCurve MaxValue is not 180f, a value of 180 is max delta between camera rotation and target rotation (180 degrees), values above the threshold will be clamped");
        }
        // The replacement curve has one key, value 60 at speed 0, so it gives 60 at every speed.
        if (FieldOfViewCurve.keys.Length < 1)
        {
            Debug.LogWarning("FieldOfViewCurve has no curve, creating default");
            FieldOfViewCurve = new AnimationCurve(new Keyframe(0, 60));
        }
        // The bad value itself is kept; only the override flag is switched off.
        if (OverrideFieldOfViewValue <= 0)
        {
            OverrideFieldOfView = false;
            Debug.LogWarning("OverrideFieldOfViewValue is negative or 0, disabling override");
        }
        return true;
    }
}
