/*
 * Drives a singleton third-person/first-person camera from two option sets, an orbital slot and an
 * FPS slot. A controller feeds input through UpdateFromController. Each LateUpdate then applies,
 * in order, the field of view, free look, rotation following and obstruction casts, then zoom
 * damping, and finally places the camera at the resulting distance behind the target. Switching
 * options or modes re-runs Init, which can start a coroutine that eases position, rotation and FoV
 * from the old pose to the new one. LateUpdate is paused while that coroutine runs.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using Facebook.Unity;

[AddComponentMenu("Brinoza/Plugins/Camera/PlayerCamera")]
public class PlayerCamera : MonoBehaviour, IPlayerCamera
{
    [Tooltip("The camera will perform Raycasts to ensure it doesn't clip through objects")]
    public bool CamRaycastCheck = true;

    [Tooltip("Perform a sphere cast test to ensure the camera doesn't clip through geometry with colliders")]
    public bool UseSphereCastCheck = true;

    [Tooltip("The radius of the sphere to use in the sphere cast, should always be big enough to fit the camera's near plane")]
    public float RaycastSphereSweepRadius = 0.3f;

    [Tooltip("Use the camera near plane width as the radius for the sphere cast, currently not finished to implement so do not use!")]
    public bool CamRaycastUseFrustumWidth = false;

    [Tooltip("Camera offset from hit point when using the basic raycast check")]
    public float CamRaycastHitDistanceOffset = 0.1f;

    [Tooltip("The LayerMask to use for the Raycast checks")]
    public LayerMask CamRaycastLayerMask;

    [Tooltip("The seconds after no input for free look before the camera starts following the target again")]
    public float AutoFollowTime = 2.0f;

    /// <summary>
    /// Scales both the start and end tangents of the spline path that TargetChangeAnimation uses
    /// when useSplineInterpolation is on.
    /// </summary>
    public float splineTangentMultiplier = 1.0f;

    [Tooltip("Determines whether or not to play Ease animated transition when changing camera options")]
    public bool AllowCamSmoothTransition = false;

    [Tooltip("Camera animation rule")]
    public TransitionMode CameraTransitionMode;

    /// <summary>
    /// Init compares the new cameraMode against prevMode to pick which of these rules allows an
    /// animated transition.
    /// </summary>
    public enum TransitionMode
    {
        Never,
        OrbitalOrbital,
        FpsOrbital,
        OrbitalFps,
        FpsFps,
        Always
    }

    public bool useSplineInterpolation = false;
    public EasingFunctions.EaseType TargetChangeRotationAnimation, TargetChangePositionAnimation, TargetChangeFoVAnimation;
    /// <summary>
    /// Length in unscaled real seconds, since TargetChangeAnimation times itself with
    /// Time.realtimeSinceStartup.
    /// </summary>
    public float TransitionDuration = 1.0f;

    private Vector3AngleEaser rotationEaser;
    private Vector3Easer positionEaser;
    private FloatEaser fovEaser;
    private FloatEaser splineInterpolationEaser;

    /// <summary>
    /// Init reads this and UpdateFromController writes it, so it holds the animateChange flag from
    /// the most recent controller call.
    /// </summary>
    bool shouldAnimateTargetChange = true;
    /// <summary>
    /// Index 0 holds the orbital options and index 1 the FPS options, matching the PlayerCameraMode
    /// values so (int)cameraMode can index it.
    /// </summary>
    private readonly CameraOptions[] activeOptions = new CameraOptions[2];

    private Camera cachedCam = null;
    private PlayerCameraMode cameraMode = PlayerCameraMode.Orbital;
    private PlayerCameraMode prevMode = PlayerCameraMode.Orbital;
    private bool isColliding = false;
    private bool isFreeLooking = false;
    private float freeLookStopUseTime = 0;
    private float zoom = 0.0f;
    private float horizontalFreeLookDelta = 0.0f;
    private float verticalFreeLookDelta = 0.0f;
    private bool manualControl = false;
    /// <summary>
    /// finalDistance is what LateUpdate applies, wishedDistance is the zoom goal clamped to
    /// Min/MaxDistance, and possibleDistance is the limit found by the obstruction checks.
    /// </summary>
    private float finalDistance = 0.0f;
    private float wishedDistance = 0.0f;
    /// <summary>
    /// World position used instead of the orbital position while isColliding is true; it is set by
    /// ObstructionUpdateComplex.
    /// </summary>
    private Vector3 collisionPositionOverride = Vector3.zero;
    private float possibleDistance = 0.0f;
    private float currentDistanceFromTarget = 0.0f;
    private float halfFrustumWidth = 0.0f;
    private float halfFrustumHeight = 0.0f;
    private Vector3 currentFreeLookRotation = Vector3.zero;

    /// <summary>
    /// SmoothDamp velocity state; it must persist between frames for the damping to stay
    /// continuous.
    /// </summary>
    private float velY = 0.0f;
    private float velFov = 0.0f;
    private float velX = 0.0f;
    private float velZ = 0.0f;
    private float velZoom = 0.0f;


    public enum PlayerCameraMode
    {
        Orbital,
        Fps
    }

    public float CurrentTargetDistance { get { return currentDistanceFromTarget; } }

    /// <summary>
    /// Reads through Instance, so it reflects whichever PlayerCamera ran Awake last.
    /// </summary>
    public static Camera ActiveCamera { get { return Instance.cachedCam; } }

    public PlayerCameraMode CurrentControlMode { get { return cameraMode; } }

    public bool AnimatingTargetChange { get; private set; } = false;

    public static PlayerCamera Instance { get; private set; } = null;

    /// <summary>
    /// Stays null until the first successful Init; LateUpdate does nothing while it is null.
    /// </summary>
    public CamOptions CamSettings { get; private set; } = null;

    private void Awake()
    {
        cachedCam = GetComponent<Camera>();
        Instance = this;
    }

    /// <summary>
    /// A slot changes only when the new reference differs from the stored one. Init runs only for
    /// the slot matching the current mode, so replacing the inactive slot takes effect on the next
    /// toggle.
    /// </summary>
    public void SetControlOptions(CameraOptions orbit, CameraOptions fps = null)
    {
        if (activeOptions[0] != orbit)
        {
            activeOptions[0] = orbit;

            if (cameraMode == PlayerCameraMode.Orbital)
            {
                Init(activeOptions[0]);
            }
        }

        if (activeOptions[1] != fps)
        {
            activeOptions[1] = fps;

            if (cameraMode == PlayerCameraMode.Fps)
            {
                Init(activeOptions[1]);
            }
        }
    }

    /// <summary>
    /// Invalid options log an error and disable the component, which stops LateUpdate. A later
    /// successful Init re-enables it.
    /// </summary>
    private void Init(CameraOptions cameraSettings)
    {
        if (cameraSettings == null || cameraSettings.CamOptions == null || !cameraSettings.CamOptions.ValidateOptions())
        {
            Debug.LogError("Failed to initialize camera with provided CameraOptions, options are either null or there is an error in the settings", gameObject);
            enabled = false;
            return;
        }

        // The current pose and FoV are captured before anything below changes them, so the
        // transition animation starts from where the camera was.
        Vector3 camPos = transform.position;
        Vector3 camRot = transform.rotation.eulerAngles;
        float fieldOfView = cachedCam.fieldOfView;

        isColliding = false;
        enabled = true;
        CamSettings = cameraSettings.CamOptions;

        possibleDistance = CamSettings.MaxDistance;
        // Keeps the previous zoom goal, clamped into the new range. For example, a goal of 12 with
        // a new range of 2 to 8 becomes 8.
        finalDistance = wishedDistance = Mathf.Clamp(wishedDistance, CamSettings.MinDistance, CamSettings.MaxDistance);

        // Resets FoV to the value of the first key of the curve; the animation then eases from the
        // captured FoV toward the live target value.
        UpdateCameraFieldOfView(CamSettings.FieldOfViewCurve.keys[0].value);

        Vector3 initialRot = CamSettings.RotationTarget.rotation.eulerAngles;
        if (CamSettings.AllowRotationOffset)
        {
            initialRot += CamSettings.RotationOffset;
        }

        transform.rotation = Quaternion.Euler(initialRot);

        if (CamRaycastCheck)
        {
            ObstructionUpdateComplex();
        }

        // The position result is not assigned here, but the call updates
        // currentDistanceFromTarget, which ScrollUpdate damps from.
        GetOrbitalPosition(wishedDistance);

        if (AllowCamSmoothTransition && shouldAnimateTargetChange)
        {
            bool canAnimateTargetChange = false;

            // cameraMode is the mode being entered and prevMode the one left. For a change of
            // options within one mode, both are equal, so OrbitalOrbital or FpsFps apply.
            switch (CameraTransitionMode)
            {
                case TransitionMode.OrbitalOrbital:
                    canAnimateTargetChange = cameraMode == PlayerCameraMode.Orbital && prevMode == PlayerCameraMode.Orbital;
                    break;
                case TransitionMode.FpsOrbital:
                    canAnimateTargetChange = cameraMode == PlayerCameraMode.Orbital && prevMode == PlayerCameraMode.Fps;
                    break;
                case TransitionMode.OrbitalFps:
                    canAnimateTargetChange = cameraMode == PlayerCameraMode.Fps && prevMode == PlayerCameraMode.Orbital;
                    break;
                case TransitionMode.FpsFps:
                    canAnimateTargetChange = cameraMode == PlayerCameraMode.Fps && prevMode == PlayerCameraMode.Fps;
                    break;
                case TransitionMode.Always:
                    canAnimateTargetChange = true;
                    break;
                case TransitionMode.Never:
                    canAnimateTargetChange = false;
                    break;
            }

            if (canAnimateTargetChange)
            {
                // Ensures only one transition coroutine runs at a time; a new one restarts from
                // the current pose.
                StopAllCoroutines();
                StartCoroutine(TargetChangeAnimation(camPos, camRot, fieldOfView));
            }
        }

        // Recorded last so the next Init compares against the mode just set up.
        prevMode = cameraMode;
    }

    /// <summary>
    /// The end pose is recomputed every frame from the live target, so a moving target is tracked
    /// during the transition. The do-while runs the body at least once, even when
    /// TransitionDuration is zero. After the loop, the camera snaps exactly to the last computed
    /// end pose.
    /// </summary>
    private IEnumerator TargetChangeAnimation(Vector3 startPosition, Vector3 startRotation, float startFoV)
    {
        rotationEaser = new Vector3AngleEaser(TargetChangeRotationAnimation);
        positionEaser = new Vector3Easer(TargetChangePositionAnimation);
        fovEaser = new FloatEaser(TargetChangeFoVAnimation);
        // Shares the position ease type, so spline progress follows the same curve as linear
        // position easing.
        splineInterpolationEaser = new FloatEaser(TargetChangePositionAnimation);

        AnimatingTargetChange = true;
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0;

        float endFoV = 0;
        Vector3 endRotation = transform.eulerAngles;
        Vector3 endPosition = Vector3.zero;
        // The start tangent is the camera's right vector at the start. The end tangent below is
        // the target's left vector, both scaled by splineTangentMultiplier.
        Vector3 startTangent = transform.right;

        do
        {
            endRotation = CamSettings.RotationTarget.eulerAngles;

            if (CamSettings.AllowRotationOffset)
            {
                endRotation += CamSettings.RotationOffset;
            }

            endPosition = CalculateFinalPosition(Quaternion.Euler(endRotation), GetTargetPosition(), wishedDistance);
         
            if (CamSettings.OverrideFieldOfView)
            {
                endFoV = CamSettings.OverrideFieldOfViewValue;
            }
            else if (CamSettings.TargetRbody != null)
            {
                endFoV = CamSettings.FieldOfViewCurve.Evaluate(CamSettings.TargetRbody.velocity.magnitude);
            }
            else
            {
                endFoV = CamSettings.FieldOfViewCurve.Evaluate(0);
            }

            // GetRange is given both angles so the easer can choose the angular span itself
            // instead of a raw end-minus-start difference.
            Vector3 resRotation = rotationEaser.GetValue(startRotation, rotationEaser.GetRange(startRotation, endRotation), elapsed, TransitionDuration);
            Vector3 resPosition = endPosition;

            if (useSplineInterpolation)
            {
                float t = splineInterpolationEaser.GetValue(0, 1.0f, elapsed, TransitionDuration);
                Vector3 endTangent = -CamSettings.RotationTarget.right;
                SplineTools.GetSplinePosition(startPosition, startTangent * splineTangentMultiplier, endPosition, endTangent * splineTangentMultiplier, t, out resPosition);
            }
            else
            {
                resPosition = positionEaser.GetValue(startPosition, endPosition - startPosition, elapsed, TransitionDuration);
            }

            UpdateCameraFieldOfView(fovEaser.GetValue(startFoV, endFoV - startFoV, elapsed, TransitionDuration));

            transform.rotation = Quaternion.Euler(resRotation);
            transform.position = resPosition;

            yield return null;

            // Real time is used, so the transition ignores Time.timeScale.
            elapsed = Time.realtimeSinceStartup - startTime;

        } while (elapsed <= TransitionDuration);

        transform.rotation = Quaternion.Euler(endRotation);
        transform.position = endPosition;

        AnimatingTargetChange = false;
    }

    /// <summary>
    /// No clamping here; ScrollUpdate clamps it to Min/MaxDistance on the next LateUpdate.
    /// </summary>
    public void SetDistanceDirect(float distance)
    {
        wishedDistance = distance;
    }

    /// <summary>
    /// ToggleCameraMode runs Init before shouldAnimateTargetChange is updated below, so a toggle in
    /// this call uses the animateChange value from the previous call.
    /// </summary>
    public void UpdateFromController(bool viewMode = false, bool toogleView = false, float targetDistanceDelta = 0f, float xViewDelta = 0f, float yViewDelta = 0f, bool animateChange = true)
    {
        manualControl = viewMode;
        // zoom is not cleared after use, so ScrollUpdate applies a nonzero delta again on every
        // frame until a later call changes it.
        zoom = targetDistanceDelta;

        if (toogleView)
        {
            ToggleCameraMode();
        }

        // Outside view mode the free-look deltas are zeroed. FreeLookUpdate can then start its
        // auto-follow timer.
        if (!viewMode)
        {
            horizontalFreeLookDelta = 0.0f;
            verticalFreeLookDelta = 0.0f;
        }
        else
        {
            horizontalFreeLookDelta = xViewDelta;
            verticalFreeLookDelta = yViewDelta;
        }

        shouldAnimateTargetChange = animateChange;
    }

    /// <summary>
    /// The mode flips only when the two slots hold different references. If the new slot is null,
    /// Init logs an error and disables the component.
    /// </summary>
    private void ToggleCameraMode()
    {
        if (activeOptions[0] != activeOptions[1])
        {
            if (cameraMode == PlayerCameraMode.Orbital)
            {
                cameraMode = PlayerCameraMode.Fps;
            }
            else
            {
                cameraMode = PlayerCameraMode.Orbital;
            }

            CameraOptions options = activeOptions[(int)cameraMode];
            Init(options);
        }
    }

    /// <summary>
    /// Runs after regular Updates, so target transforms have already moved this frame. Obstruction
    /// casts run before ScrollUpdate so that possibleDistance is current when finalDistance is
    /// computed.
    /// </summary>
    private void LateUpdate()
    {
        if (CamSettings != null && !AnimatingTargetChange)
        {
            // When FieldOfViewBySpeed is on, FollowUpdate sets FoV from the speed curve instead.
            if (CamSettings.OverrideFieldOfView && !CamSettings.FieldOfViewBySpeed)
            {
                UpdateCameraFieldOfView(CamSettings.OverrideFieldOfViewValue);
            }

            //Free looking update
            if (CamSettings.EnableFreeLook)
            {
                FreeLookUpdate();
            }

            //Camera follow
            if (CamSettings.CamFollowTarget)
            {
                FollowUpdate();
            }

            //Ray cast tests
           if (CamRaycastCheck)
           {
               if (UseSphereCastCheck)
               {
                   ObstructionUpdateComplex();
               }
               else
               {
                   ObstructionUpdateSimple();
               }
           }

            //Player input update
            ScrollUpdate();

            transform.position = GetOrbitalPosition(finalDistance);
        }
    }

    /// <summary>
    /// Speed is converted from m/s to km/h (factor 3.6) before it is compared with StartFollowSpeed
    /// and evaluated on the FoV curve. Rotation following is skipped while free look is active.
    /// </summary>
    private void FollowUpdate()
    {
        float vehicleSpeed = 0.0f;

        if (CamSettings.TargetRbody != null)
        {
            vehicleSpeed = CamSettings.TargetRbody.velocity.magnitude * 3.6f;
        }

        if (CamSettings.FieldOfViewBySpeed)
        {
            float fov = CamSettings.FieldOfViewCurve.Evaluate(vehicleSpeed);
            UpdateCameraFieldOfView(Mathf.SmoothDamp(cachedCam.fieldOfView, fov, ref velFov, CamSettings.FieldOfViewAnimationTime));
        }

        Vector3 newEulerAngles = Vector3.zero;

        if ((isFreeLooking && CamSettings.EnableFreeLook) == false)
        {
            if (vehicleSpeed >= CamSettings.StartFollowSpeed || CamSettings.FollowBySpeed == false)
            {
                float xEuler = CamSettings.FollowRotationX ? CamSettings.RotationTarget.rotation.eulerAngles.x : 0;
                float yEuler = CamSettings.FollowRotationY ? CamSettings.RotationTarget.rotation.eulerAngles.y : 0;
                float zEuler = CamSettings.FollowRotationZ ? CamSettings.RotationTarget.rotation.eulerAngles.z : 0;

                if (CamSettings.AllowRotationOffset)
                {
                    // Clamps the shared RotationOffset in place, writing the clamped values back
                    // into the settings.
                    ClampRotationAngles(ref CamSettings.RotationOffset, ref CamSettings.MinRotationOffset, ref CamSettings.MaxRotationOffset);
                    xEuler += CamSettings.RotationOffset.x;
                    yEuler += CamSettings.RotationOffset.y;
                    zEuler += CamSettings.RotationOffset.z;
                }

                if (CamSettings.CamFollowVelocity && CamSettings.TargetRbody != null)
                {
                    // This threshold is in raw m/s, unlike the km/h speed above. For example, 5
                    // m/s equals 18 km/h.
                    if (CamSettings.TargetRbody.velocity.magnitude >= 5.0f)
                    {
                        Vector3 velocityDir = (CamSettings.RotationTarget.forward + CamSettings.TargetRbody.velocity).normalized;

                        Vector3 velocityEuler = Quaternion.LookRotation(velocityDir, CamSettings.RotationTarget.up).eulerAngles;

                        xEuler += velocityEuler.x;
                        yEuler += velocityEuler.y;
                        zEuler += velocityEuler.z;
                    }
                }

                // The curve maps the current angular gap to a damping time. For example, a 90° gap
                // evaluates the curve at 90, so large and small gaps can settle at different
                // rates.
                float timeY = CamSettings.CameraAnimationCurve.Evaluate(Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, yEuler)));
                float timeX = CamSettings.CameraAnimationCurve.Evaluate(Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.x, xEuler)));
                float timeZ = CamSettings.CameraAnimationCurve.Evaluate(Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.z, zEuler)));

                yEuler = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.y, yEuler, ref velY, timeY);
                xEuler = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.x, xEuler, ref velX, timeX);
                zEuler = Mathf.SmoothDampAngle(transform.rotation.eulerAngles.z, zEuler, ref velZ, timeZ);

                newEulerAngles = new Vector3(xEuler, yEuler, zEuler);

                transform.rotation = Quaternion.Euler(newEulerAngles);
            }
        }
    }

    /// <summary>
    /// Manual control starts free look and sets freeLookStopUseTime to -1. When input stops, the
    /// first idle frame records the time. After AutoFollowTime seconds, free look ends and
    /// FollowUpdate takes over again.
    /// </summary>
    private void FreeLookUpdate()
    {
        if (Mathf.Approximately(horizontalFreeLookDelta, 0f) && Mathf.Approximately(verticalFreeLookDelta, 0f) && !manualControl)
        {
            if (freeLookStopUseTime < 0)
            {
                freeLookStopUseTime = Time.realtimeSinceStartup;
            }
        }

        if (manualControl)
        {
            if (!isFreeLooking)
            {
                // For relative free look, the camera is parented to RotationTarget so that
                // localRotation below is relative to it. Parenting is undone when free look ends.
                if (CamSettings.RelativeFreeLook)
                {
                    currentFreeLookRotation = transform.eulerAngles - CamSettings.RotationTarget.eulerAngles;
                    if (transform.parent != CamSettings.RotationTarget)
                    {
                        transform.SetParent(CamSettings.RotationTarget, true);
                    }
                }
                else
                {
                    currentFreeLookRotation = transform.eulerAngles;
                }

                freeLookStopUseTime = -1.0f;
                isFreeLooking = true;
            }
        }
        else
        {
            if (Time.realtimeSinceStartup - freeLookStopUseTime >= AutoFollowTime && isFreeLooking)
            {
                isFreeLooking = false;
                if (transform.parent == CamSettings.RotationTarget) { transform.SetParent(null, true); }
            }
        }

        if (isFreeLooking)
        {
            // Deltas are multiplied by Time.deltaTime, so they act as degrees per second.
            float xrot = currentFreeLookRotation.x + verticalFreeLookDelta * Time.deltaTime;
            float yrot = currentFreeLookRotation.y + horizontalFreeLookDelta * Time.deltaTime;
            xrot = ClampAngle(xrot, CamSettings.MinFreeLookPitch, CamSettings.MaxFreeLookPitch);
            yrot = ClampAngle(yrot, CamSettings.MinFreeLookHeading, CamSettings.MaxFreeLookHeading);

            currentFreeLookRotation.Set(xrot, yrot, currentFreeLookRotation.z);

            transform.localRotation = Quaternion.Euler(currentFreeLookRotation);
        }
    }

    /// <summary>
    /// Each zoom step moves the goal by ScrollStep times zoom and resets the damping velocity. The
    /// goal is clamped, damped from the current distance, then limited by possibleDistance. For
    /// example, with possibleDistance 1.5, MinDistance 2 and a damped value of 1.2, the clamp gives
    /// 1.2, but the branch below raises it to 1.5.
    /// </summary>
    private void ScrollUpdate()
    {
        float dampedValue = 0;

        if (zoom > 0)
        {
            wishedDistance += CamSettings.ScrollStep * zoom;
            velZoom = 0.0f;
        }
        else if (zoom < 0)
        {
            wishedDistance += CamSettings.ScrollStep * zoom;
            velZoom = 0.0f;
        }

        wishedDistance = Mathf.Clamp(wishedDistance, CamSettings.MinDistance, CamSettings.MaxDistance);
        dampedValue = Mathf.SmoothDamp(currentDistanceFromTarget, wishedDistance, ref velZoom, CamSettings.DistanceMoveTime);

        finalDistance = Mathf.Clamp(dampedValue, 0.0f, possibleDistance);

        if (possibleDistance < CamSettings.MinDistance && dampedValue < CamSettings.MinDistance)
        {
            finalDistance = possibleDistance;
        }
    }

    private void ObstructionUpdateSimple()
    {
        // For example, a raycast result of 2.83 with an offset of 0.1 gives a possibleDistance of
        // 2.73.
        possibleDistance = CameraRaycast() - CamRaycastHitDistanceOffset;
    }

    /// <summary>
    /// Sweeps a sphere from the rotation target out toward the desired camera position. It ignores
    /// triggers, colliders inside ParentTarget and hits at zero distance. Each accepted hit lowers
    /// distanceCheck, so a later hit is accepted only within that nearer bound plus the near clip
    /// distance. The last accepted hit sets both possibleDistance and the override position.
    /// </summary>
    private void ObstructionUpdateComplex()
    {
        isColliding = false;
        float sphereLength = RaycastSphereSweepRadius;
        float distanceCheck = wishedDistance;

        if (CamRaycastUseFrustumWidth)
        {
            sphereLength = halfFrustumWidth;
        }

        Vector3 camToTargetDir = (CamSettings.RotationTarget.position - CalculateFinalPosition(transform.rotation, GetTargetPosition(), wishedDistance)).normalized;

        RaycastHit[] allHits = Physics.SphereCastAll(new Ray(CamSettings.RotationTarget.position, -camToTargetDir), sphereLength, CamSettings.MaxDistance + 0.1f, CamRaycastLayerMask.value, QueryTriggerInteraction.Ignore);

        collisionPositionOverride = Vector3.zero;
        Debug.DrawLine(CamSettings.RotationTarget.position, CamSettings.RotationTarget.position - camToTargetDir * (CamSettings.MaxDistance + 0.1f));

        foreach (RaycastHit itr in allHits)
        {
            if (itr.collider.transform.IsChildOf(CamSettings.ParentTarget) == false && itr.distance >= Mathf.Epsilon && itr.distance <= (distanceCheck + cachedCam.nearClipPlane))
            {
                isColliding = true;
                // Pushes the override point off the surface by the sphere radius along the hit
                // normal.
                collisionPositionOverride = itr.point + (itr.normal * sphereLength);
                distanceCheck = itr.distance;
            }
        }

        possibleDistance = distanceCheck;
    }

    /// <summary>
    /// While colliding, the override position is returned, and the reported distance is measured
    /// from the camera's current position rather than from the override.
    /// </summary>
    private Vector3 GetOrbitalPosition(float distance)
    {
        if (isColliding)
        {
            currentDistanceFromTarget = (this.transform.position - GetTargetPosition()).magnitude;
            return collisionPositionOverride;
        }

        currentDistanceFromTarget = distance;
        return CalculateFinalPosition(transform.rotation, GetTargetPosition(), distance);
    }

    /// <summary>
    /// Places the camera distance units along the rotation's backward axis. For example, an
    /// identity rotation, target (0,1,0) and distance 5 give (0,1,-5).
    /// </summary>
    private Vector3 CalculateFinalPosition(Quaternion rotation, Vector3 targetPosition, float distance)
    {
        return (targetPosition) + (rotation * new Vector3(0.0f, 0.0f, -distance));
    }

    private Vector3 GetTargetPosition()
    {
        // The offset is added in world space, so it does not rotate with the target.
        return CamSettings.AllowPositionOffset ? (CamSettings.Target.position + CamSettings.PositionOffset) : CamSettings.Target.position;
    }

    private void UpdateCameraFieldOfView(float nFov)
    {
        // Writes only on a real change; the half-frustum sizes used by the sphere-cast option are
        // recomputed at the same time.
        if (!Mathf.Approximately(cachedCam.fieldOfView, nFov))
        {
            cachedCam.fieldOfView = nFov;
            halfFrustumHeight = cachedCam.nearClipPlane * Mathf.Tan(nFov * 0.5f * Mathf.Deg2Rad) * RaycastSphereSweepRadius;
            halfFrustumWidth = halfFrustumHeight * cachedCam.aspect;
        }
    }

    /// <summary>
    /// Wraps a value into [start, end). For example, value 370 with range -180 to 180 gives offset
    /// 550, floor(550/360)=1, so the result is 550-360-180 = 10.
    /// </summary>
    public static float NormalizeAngle(float value, float start, float end)
    {
        float width = end - start;
        float offsetValue = value - start;   // value relative to 0

        return (offsetValue - (Mathf.Floor(offsetValue / width) * width)) + start;
        // + start to reset back to start of original range
    }

    public static void ClampRotationAngles(ref Vector3 rotations, ref Vector3 min, ref Vector3 max)
    {
        rotations.Set(Mathf.Clamp(rotations.x, min.x, max.x), Mathf.Clamp(rotations.y, min.y, max.y), Mathf.Clamp(rotations.z, min.z, max.z));
    }

    /// <summary>
    /// Casts from Target along the camera's backward direction, bent by offset when one is given.
    /// It returns MaxDistance when nothing outside ParentTarget is hit.
    /// </summary>
    private float CameraRaycast(Vector3 offset = default(Vector3))
    {
        RaycastHit[] allHits;

        Vector3 camOffset = ((transform.rotation * Vector3.back).normalized * currentDistanceFromTarget + offset).normalized;
        Vector3 finalWorldForward = (transform.rotation * Vector3.back).normalized;
        float resultDist = CamSettings.MaxDistance;

        Debug.DrawLine(CamSettings.Target.position, CamSettings.Target.position + finalWorldForward * (CamSettings.MaxDistance) + offset, Color.red);
        allHits = Physics.RaycastAll(CamSettings.Target.position, camOffset, CamSettings.MaxDistance + 0.05f, CamRaycastLayerMask.value, QueryTriggerInteraction.Ignore);

        foreach (RaycastHit itr in allHits)
        {
            if (itr.collider.transform.IsChildOf(CamSettings.ParentTarget) == false)
            {
                // resultDist is already scaled once a hit is taken.
                if ((itr.distance / Mathf.Sqrt(2.0f)) < Mathf.Min(resultDist, CamSettings.MaxDistance / Mathf.Sqrt(2.0f)))
                {
                    // For example, with MaxDistance 10 and a hit at 4, 4/√2 ≈ 2.83 is below
                    // min(10, 7.07), so 2.83 is returned.
                    resultDist = itr.distance / Mathf.Sqrt(2.0f);
                }
            }
        }

        return resultDist;
    }

    /// <summary>
    /// Wraps a into [min, max] by steps of 360, then snaps values still outside to the nearer
    /// bound. For example, with range -60 to 60, 100 becomes 60, because 100 is less than 180 from
    /// the midpoint 0, while 250 becomes -60.
    /// </summary>
    public static float ClampAngle(float a, float min, float max)
    {
        while (max < min) max += 360.0f;
        while (a > max) a -= 360.0f;
        while (a < min) a += 360.0f;

        if (a > max)
        {
            if ((a - ((max + min) * 0.5f)) < 180.0) { return max; }
            else { return min; }
        }

        return a;
    }
}
