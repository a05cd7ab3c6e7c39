/*
 * Drives one coin UI element: an optional delayed spawn that shows its graphics and fires an
 * Animator trigger, then a flight from a start to an end position along a straight line or a
 * spline, with optional two-stage scaling and a late fade-out. Init must run first because it
 * supplies the three callbacks and creates the easer that Update, Animating and both
 * StartAnimation methods read. The component stays disabled until a StartAnimation call enables
 * it. Update then runs only during a flight and turns itself off when the easer finishes, calling
 * the collect callback if one was requested.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedCoin : MonoBehaviour
{
    /// <summary>
    /// Callback signature the owner passes to Init; each call hands back the coin that raised it.
    /// </summary>
    public delegate void CoinDelegate(AnimatedCoin coin);

    public Animator coinAnimator;
    public CanvasGroup canvasGroup;
    public RectTransform animationTarget;
    public Image coinImage;
    public GameObject[] graphicObjects;
    /// <summary>
    /// Normalized flight progress, from 0 to 1, at which the canvas group starts fading; alpha
    /// reaches 0 at the end of the flight.
    /// </summary>
    public float fadeThreshold;
    public AudioSource spawnSound;

    private Vector3 startPosition;
    private Vector3 endPosition;

    private Vector3 animationTangentIn;
    private Vector3 animationTangentOut;

    private Vector3 scaleOnBegin;
    private Vector3 scaleOnMiddle;
    private Vector3 scaleOnEnd;

    private CoinDelegate OnCoinAnimationStartedCallback;
    private CoinDelegate OnCoinAnimationEndCollectCallback;
    private CoinDelegate OnPointerEnteredCoinCallback;

    /// <summary>
    /// Runs from 0 to 1 over each flight; its eased value drives position, and its normalized
    /// elapsed time drives the fade.
    /// </summary>
    private FloatEaser completionEaser;

    private bool collectOnAnimationEnd = false;
    private bool collected = false;

    private bool scaleOnAnimation = false;
    private bool scaleAnimationNormalized = false;

    private bool useSplineAnimation = false;

    /// <summary>
    /// Set on the first started frame of a flight, which shows the graphics and fires the started
    /// callback; it is never cleared afterwards.
    /// </summary>
    private bool activated = false;

    private int startHash = Animator.StringToHash("start");
    private int stopHash = Animator.StringToHash("stop");
    
    public bool Animating
    {
        get
        {
            return !completionEaser.Finished;
        }
    }

    void Awake()
    {
        // Keeps Update from running before a flight is started, since Update reads the easer.
        enabled = false;
    }

    public void Init(CoinDelegate onCollectCallback, CoinDelegate onCoinClickCallback, CoinDelegate onCoinAnimationStartedCallback)
    {
        OnCoinAnimationStartedCallback = onCoinAnimationStartedCallback;
        OnCoinAnimationEndCollectCallback = onCollectCallback;
        OnPointerEnteredCoinCallback = onCoinClickCallback;

        completionEaser = new FloatEaser(EasingFunctions.EaseType.Linear);
    }

    public void PointerEnteredCoin()
    {
        // The collected flag makes the click callback fire at most once per coin.
        if (!collected && OnPointerEnteredCoinCallback != null)
        {
            coinAnimator.SetTrigger(stopHash);
            collected = true;
            OnPointerEnteredCoinCallback(this);
        }
    }

    public void StopAnimations()
    {
        StopAllCoroutines();
    }

    public void StartSpawnAnimation(float delay)
    {
        coinAnimator.enabled = true;

        // A non-positive delay spawns at once. Otherwise the wait uses real time, so it ignores
        // Time.timeScale, and StopAnimations can cancel it.
        if(delay > Mathf.Epsilon)
        {
            StartCoroutine(DelayedSpawn(delay));
        }
        else
        {
            Spawn();
        }
    }

    public void SetScaleAnimationProperties(float scaleBegin, float scaleMiddle, float scaleEnd, bool useNormalizedTime)
    {
        scaleOnAnimation = true;
        scaleAnimationNormalized = useNormalizedTime;
        // The two-argument Vector3 constructor leaves z at 0, so only x and y carry the scale.
        scaleOnBegin = new Vector3(scaleBegin, scaleBegin);
        scaleOnMiddle = new Vector3(scaleMiddle, scaleMiddle);
        scaleOnEnd = new Vector3(scaleEnd, scaleEnd);
    }

    public void StartAnimationCurved(Vector3 start, Vector3 end, Vector3 tangentIn, Vector3 tangentOut, EasingFunctions.EaseType animationEaseType, float duration, float delay, bool collectOnEnd = false)
    {
        collectOnAnimationEnd = collectOnEnd;
        startPosition = start;
        endPosition = end;
        animationTangentIn = tangentIn;
        animationTangentOut = tangentOut;
        useSplineAnimation = true;
        completionEaser.Start(0f, 1f, duration, delay, animationEaseType);
        enabled = true;
    }

    public void StartAnimation(Vector3 start, Vector3 end, EasingFunctions.EaseType animationEaseType, float duration, float delay, bool collectOnEnd = false)
    {
        collectOnAnimationEnd = collectOnEnd;
        startPosition = start;
        endPosition = end;
        useSplineAnimation = false;
        // Same as the curved version but moves in a straight Lerp; the tangent fields keep
        // whatever was last set.
        completionEaser.Start(0f, 1f, duration, delay, animationEaseType);
        enabled = true;
    }

    private IEnumerator DelayedSpawn(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Spawn();
    }

    private void Spawn()
    {
        foreach(var obj in graphicObjects)
        {
            obj.SetActive(true);
        }

        if(spawnSound != null)
            spawnSound.Play();

        coinAnimator.SetTrigger(startHash);
    }

    void Update()
    {
        // Runs once per finished flight: the collect callback may destroy this coin, and disabling
        // stops further updates.
        if (completionEaser.Finished)
        {
            if (collectOnAnimationEnd && OnCoinAnimationEndCollectCallback != null)
            {
                OnCoinAnimationEndCollectCallback(this);
            }
            enabled = false;
        }
        else
        {
            var currentTime = completionEaser.GetUnscaledTimeValue();

            // On the first frame the easer reports started, the graphics are shown and the started
            // callback fires; returning skips movement for that one frame.
            if (!activated && completionEaser.Started)
            {
                activated = true;
                foreach (var obj in graphicObjects)
                {
                    obj.SetActive(true);
                }

                if(OnCoinAnimationStartedCallback != null)
                {
                    OnCoinAnimationStartedCallback(this);
                }

                return;
            }

            if (useSplineAnimation)
            {
                Vector3 splinePoint;
                SplineTools.GetSplinePosition(startPosition, animationTangentIn, endPosition, animationTangentOut , currentTime, out splinePoint);
                animationTarget.position = splinePoint;
            }
            else
            {
                animationTarget.position = Vector3.Lerp(startPosition, endPosition, currentTime);
            }

            if(scaleOnAnimation)
            {
                // Normalized elapsed time makes the scale change linearly over the flight; the
                // eased value instead makes the scale follow the position easing.
                ScaleAnimationUpdate(scaleAnimationNormalized ? completionEaser.NormalizedElapsedTime : currentTime);
            }

            // Example: with fadeThreshold 0.8 and normalized time 0.9, alpha is 1 - 0.1 / 0.2 =
            // 0.5.
            if (completionEaser.NormalizedElapsedTime >= fadeThreshold)
            {
                canvasGroup.alpha = 1f - (completionEaser.NormalizedElapsedTime - fadeThreshold) / (1f - fadeThreshold);
            }
        }
    }

    /// <summary>
    /// Each half runs its own lerp from 0 to 1, so the middle scale is reached at 0.5.
    /// </summary>
    private void ScaleAnimationUpdate(float currentTime)
    {        
        // Example: 0.75 falls in the second half, giving a lerp factor of 0.5, halfway from the
        // middle scale to the end scale.
        if(currentTime < 0.5f)
        {
            coinImage.transform.localScale = Vector3.Lerp(scaleOnBegin, scaleOnMiddle, currentTime * 2f);
        }
        else
        {
            coinImage.transform.localScale = Vector3.Lerp(scaleOnMiddle, scaleOnEnd, (currentTime - 0.5f) * 2f);
        }
    }
}
