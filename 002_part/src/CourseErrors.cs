/*
 * Keeps the running error score for an obstacle course: four points per dropped obstacle piece
 * plus one point per started second past the course's completion time target. A single live
 * instance, registered in Awake, lets AddObstaclePieceError be called statically. LateUpdate
 * recomputes both totals every frame and writes their sum to the counter text. It also plays a
 * pulse in which the counter grows toward a target scale and then eases back to 1.
 */
using UnityEngine;
using UnityEngine.UI;


public class CourseErrors : MonoBehaviour
{
    private const float pointsPerObstaclePieceError = 4;
    private const float pointsPerOvertimeError = 1;
    

    public Text errorsCounter;
    public AudioSource onErrorSound;
    public AudioSource onOvertimeErrorSound;
    public AudioSource onPublicError;
    public ObstacleCourse obstacleCourse;
    public Stopwatch stopWatch;

    public float onErrorAddAnimationTime;
    public float onErrorAddReleaseAnimationTime;
    public float releaseAnimationDelay;
    public float onErrorAddScaleTarget;
    public EasingFunctions.EaseType onErrorAddAnimationType;
    public EasingFunctions.EaseType onErrorAddReleaseAnimationType;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; AddObstaclePieceError needs it to be non-null.
    /// </summary>
    private static CourseErrors instance;

    private FloatEaser easerUp;
    private FloatEaser easerRelease;
    private Vector3 localScale = Vector3.zero;
    public int ObstaclePiecesDropped { get; private set; }
    public float OvertimeErrors { get; private set; }
    public float DroppedPiecesErrors { get; private set; }

    /// <summary>
    /// Holds the last ceiled overtime second seen, so the pulse plays once for each new second.
    /// </summary>
    private int previousOvertimeSeconds;
    private bool overtimeErrorSoundAlreadyPlayed;

    public float TotalErrors
    {
        get
        {
            return OvertimeErrors + DroppedPiecesErrors;
        }
    }

    void Awake()
    {
        easerUp = new FloatEaser(onErrorAddAnimationType);
        easerRelease = new FloatEaser(onErrorAddReleaseAnimationType);
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void LateUpdate()
    {
        UpdateErrorCounter();
    }

    private void ErrorAnimation()
    {
        easerUp.Start(transform.localScale.x, onErrorAddScaleTarget, onErrorAddAnimationTime);
        // The release is scheduled to start after the grow phase plus releaseAnimationDelay.
        easerRelease.Start(onErrorAddScaleTarget, 1 /*normal scale*/, onErrorAddReleaseAnimationTime, onErrorAddAnimationTime + releaseAnimationDelay);
    }

    private void UpdateErrorCounter()
    {
        DroppedPiecesErrors = pointsPerObstaclePieceError * ObstaclePiecesDropped;

        if (!GamePlayData.IsEditorTesting)
        {
            float overSeconds = stopWatch.ElapsedTime - BasicSceneLogic.CurrentCourseData.CompletionTimeTarget;
            // Each started second counts: 2.4 seconds over ceils to 3, giving 3 points.
            int currentIntSecond = Mathf.CeilToInt(overSeconds);
            if (overSeconds > 0)
            {
                if (!overtimeErrorSoundAlreadyPlayed)
                {
                    onOvertimeErrorSound.Play();
                    overtimeErrorSoundAlreadyPlayed = true;
                }

                // This starts at 0, so the first overtime frame, where the ceiling is 1, triggers
                // a pulse.
                if (currentIntSecond != previousOvertimeSeconds)
                {
                    previousOvertimeSeconds = currentIntSecond;
                    ErrorAnimation();
                }

                // Clamping keeps any positive overtime, such as 0.3 seconds, from counting as zero
                // below; it scores 1 point instead.
                overSeconds = Mathf.Clamp(overSeconds, 1, float.MaxValue);   
            }
            OvertimeErrors = overSeconds < 1 ? 0 : currentIntSecond * pointsPerOvertimeError;
        }

        errorsCounter.text = (DroppedPiecesErrors + OvertimeErrors).ToString();


        // The grow easer takes priority; the release easer is applied only once growing has
        // finished.
        if (!easerUp.Finished)
        {
            localScale.y = localScale.x = localScale.z = easerUp.GetUnscaledTimeValue();
            transform.localScale = localScale;
        }
        else
        {
            if (!easerRelease.Finished)
            {
                localScale.y = localScale.x = localScale.z = easerRelease.GetUnscaledTimeValue();
                transform.localScale = localScale;

            }
        }
    }

    public static void AddObstaclePieceError()
    {
        // The score changes on the next LateUpdate: two dropped pieces give 8 points.
        instance.ObstaclePiecesDropped++;
        
        instance.ErrorAnimation();

        instance.onErrorSound.Play();
        
        if(!GamePlayData.IsEditorTesting)
        {
            instance.onPublicError.Play();
        }
        
    }
}
