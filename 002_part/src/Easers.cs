using UnityEngine;

/// <summary>
/// Base for time-driven easing: subclasses supply how T subtracts (GetRange) and how each component
/// is eased.
/// </summary>
public abstract class GenericTypeEaser<T> {
    //--------------------------------------------------------------------------------
    // Easer Class
    // this class creates a generic type of easing object that we can extend
    // Example:  FloatEaser extends GenericTypeEaser
    //--------------------------------------------------------------------------------

    // Necessary to track
    protected EasingFunctions.EaseType easeMethodType;
    /// <summary>
    /// Cached delegate kept in step with easeMethodType by the EasingMethodType setter.
    /// </summary>
    protected EasingFunctions.Ease easeMethod;
    protected float animationDuration;
    protected float delay;
    protected float startTime;
    protected float elapsedTime;
    protected float normalizedElapsedTime;
    protected bool finished;
    protected bool started;

    // Generic Value Types
    protected T startValue;
    protected T endValue;
    /// <summary>
    /// Precomputed end minus start (or the shortest angle delta) so each frame only evaluates the
    /// curve.
    /// </summary>
    protected T rangeValue;

    // These are used to get the current value
    public abstract T GetValue(T start, T rangeToEnd, float timePassed, float animDuration);

    public abstract T GetRange(T start, T end);

    protected abstract T CalculateCurrentValue(float timePassed);

    // Construct with the Ease Type
    public GenericTypeEaser(EasingFunctions.EaseType eMethodType) {
        // Uses the property so easeMethod is looked up, not just the enum stored.
        EasingMethodType = eMethodType;
        started = false;
        finished = false;
    }

    /// <summary>
    /// The EasingMethodType is the current easing method being used.
    /// It updates the easeMethod when changed.
    /// </summary>
    public EasingFunctions.EaseType EasingMethodType {
        get { return easeMethodType; }
        // Throws if the EaseFunction table has no entry for the value.
        set { easeMethodType = value; easeMethod = EasingFunctions.EaseFunction[value]; }
    }

    public float AnimationDuration {
        get { return animationDuration; }
    }

    public float Delay {
        get { return delay; }
    }

    public float StartTime {
        get { return startTime; }
    }

    public float ElapsedTime {
        // elapsedTime is negative during the delay; callers see zero instead.
        get { return Mathf.Clamp(elapsedTime, 0f, float.MaxValue); }
    }

    public float NormalizedElapsedTime {
        get { return normalizedElapsedTime; }
    }

    public bool Finished {
        get { return finished; }
    }

    public bool Started {
        get { return started; }
    }

    // This prepares the class for easing, called by the Animator if used
    public void Start(T start, T end, float animationDuration) {
        Start(start, end, animationDuration, 0);
    }

    // This prepares the class for easing, called by the Animator
    public void Start(T start, T end, float animDuration, float delayStart) {
        startValue = start;
        endValue = end;
        animationDuration = animDuration;
        delay = delayStart;
        // Used only by the unscaled path; the scaled path accumulates elapsedTime instead.
        startTime = Time.realtimeSinceStartup;
        // Starts negative so scaled easing waits out the delay. The extra -deltaTime cancels the
        // first frame's addition, so the first GetScaledTimeValue returns exactly the start value.
        // Example: delay 0.5, deltaTime 0.02 gives -0.52.
        elapsedTime = -delay - Time.deltaTime;
        // Computed from the new start and end each time, so a restarted easer never reuses an old
        // range.
        rangeValue = GetRange(startValue, end);
        finished = false;
        // started only becomes true once a Get call lands between the delay and the end.
        started = false;
    }

    // This prepares the class for easing and allows on the fly easing type changing (Overloaded function)
    public void Start(T start, T end, float animationDuration, float delay, EasingFunctions.EaseType eMethodType) {
        EasingMethodType = eMethodType;
        Start(start, end, animationDuration, delay);
    }

    /// <summary>
    ///	This function returns the current time calculated from unscaled time (for game paused menus)
    /// </summary>
    public T GetUnscaledTimeValue() {
        // After finishing, further calls return endValue without reading time again.
        if (finished) return endValue;

        // Absolute time since Start, so results do not depend on how often this is called.
        elapsedTime = Time.realtimeSinceStartup - startTime - delay;

        if (elapsedTime <= 0f) {
            normalizedElapsedTime = 0f;
            return startValue; // -delay
        } else if (elapsedTime >= animationDuration) {
            finished = true;
            started = false;
            normalizedElapsedTime = 1f;
            return endValue; // == elapsedTime >= animationDuration + delay
        }
        started = true;
        // Example: 0.3 s into a 1.2 s animation gives 0.25.
        normalizedElapsedTime = elapsedTime / animationDuration;
        return CalculateCurrentValue(elapsedTime);
    }

    /// <summary>
    ///	This function returns the current time calculated with scaled time (in-game things)
    /// </summary>
    public T GetScaledTimeValue() {
        if (finished) return endValue;

        // Accumulates scaled frame time, so the easing stops while timeScale is zero and skips
        // frames not called.
        elapsedTime += Time.deltaTime;

        if (elapsedTime <= 0f) {
            normalizedElapsedTime = 0f;
            return startValue; // -delay
        } else if (elapsedTime >= animationDuration) {
            finished = true;
            started = false;
            normalizedElapsedTime = 1f;
            return endValue; // == elapsedTime >= animationDuration + delay
        }

        started = true;
        normalizedElapsedTime = elapsedTime / animationDuration;
        return CalculateCurrentValue(elapsedTime);
    }

    /// <summary>
    /// This fast forwards to the end of the animation. (may not work with all classes, please test when using).
    /// </summary>
    public void ForceFinished() {
        // Only sets the flag; the next Get call returns endValue but normalizedElapsedTime and
        // started keep their last values.
        finished = true;
    }
}

/// <summary>
/// Float easer.
/// </summary>
public class FloatEaser : GenericTypeEaser<float> {

    public FloatEaser(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Returns the range between the start and end values.
    /// </summary>
    /// <returns>Range. (end - start)</returns>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    public override float GetRange(float start, float end) {
        return end - start;
    }

    /// <summary>
    /// This sets the current value of the range based upon the current time.
    /// </summary>
    /// <param name="timePassed">Time passed.</param>
    protected override float CalculateCurrentValue(float timePassed) {
        return GetValue(startValue, rangeValue, timePassed, animationDuration);
    }

    /// <summary>
    /// This is the return function of the Float Easer.
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="rangeToEnd">Range to end.</param>
    /// <param name="timePassed">Time passed.</param>
    /// <param name="animDuration">Animation duration.</param>
    public override float GetValue(float start, float rangeToEnd, float timePassed, float animDuration) {
        return easeMethod(timePassed, start, rangeToEnd, animDuration);
    }
}

/// <summary>
/// Angle easer takes the range between the shortest path of two angles
/// </summary>
public class AngleEaser : FloatEaser {
    public AngleEaser(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Returns the range between two angles.
    /// Gets the shortest 'path' between the angles.
    /// </summary>
    /// <returns>The range.</returns>
    /// <param name="start">Start angle.</param>
    /// <param name="end">End angle.</param>
    public override float GetRange(float start, float end) {
        // Shortest signed turn, in -180 to 180. Example: from 350 to 10 gives 20, not -340.
        return Mathf.DeltaAngle(start, end);
    }
}

/// <summary>
/// Vector2 Easer - This class takes a Vector2 value
/// </summary>
public class Vector2Easer : GenericTypeEaser<Vector2> {
    // Keeps our generic value, size is stored, so there won't be many garbage collections
    protected Vector2 storedValue = Vector2.zero;

    public Vector2Easer(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Returns the range between two points of two axis.
    /// </summary>
    /// <param name="start">Start position</param>
    /// <param name="end">End position.</param>
    public override Vector2 GetRange(Vector2 start, Vector2 end) {
        return end - start;
    }

    /// <summary>
    /// This sets the current value of the range based upon the current time.
    /// </summary>
    /// <param name="timePassed">Time passed.</param>
    protected override Vector2 CalculateCurrentValue(float timePassed) {
        return GetValue(startValue, rangeValue, timePassed, animationDuration);
    }

    /// <summary>
    /// This is the return function of the Vector2 Easer.
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="rangeToEnd">Range to end.</param>
    /// <param name="timePassed">Time passed.</param>
    /// <param name="animDuration">Animation duration.</param>
    public override Vector2 GetValue(Vector2 start, Vector2 rangeToEnd, float timePassed, float animDuration) {
        // Ease both axis of the range axis
        storedValue.Set(easeMethod(timePassed, start.x, rangeToEnd.x, animDuration),
         easeMethod(timePassed, start.y, rangeToEnd.y, animDuration));

        // set return value
        return storedValue;
    }
}

/// <summary>
/// Vector3 easer takes in a Vector3, used for things like scaling, position, anything using Vector3
/// </summary>
public class Vector3Easer : GenericTypeEaser<Vector3> {
    // Keeps our generic value, size is stored, so there won't be many garbage collections
    protected Vector3 storedValue = Vector3.zero;

    // Constructor
    public Vector3Easer(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Returns the range between two Vectors(end - start)
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    public override Vector3 GetRange(Vector3 start, Vector3 end) {
        return end - start;
    }

    /// <summary>
    /// This sets the current value of the range based upon the current time.
    /// </summary>
    /// <param name="timePassed">Time passed.</param>
    protected override Vector3 CalculateCurrentValue(float timePassed) {
        return GetValue(startValue, rangeValue, timePassed, animationDuration);
    }

    /// <summary>
    /// This is the return function of the Vector3 Easer.
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="rangeToEnd">Range to end.</param>
    /// <param name="timePassed">Time passed.</param>
    /// <param name="animDuration">Animation duration.</param>
    public override Vector3 GetValue(Vector3 start, Vector3 rangeToEnd, float timePassed, float animDuration) {
        // Ease all three axis of the range axis
        storedValue.Set(easeMethod(timePassed, start.x, rangeToEnd.x, animDuration),
         easeMethod(timePassed, start.y, rangeToEnd.y, animDuration),
         easeMethod(timePassed, start.z, rangeToEnd.z, animDuration));

        // Return the value
        return storedValue;
    }
}

/// <summary>
/// Vector3 angle easer uses the shortest angle for a range
/// </summary>
public class Vector3AngleEaser : Vector3Easer {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="EasingMethod">Easing method passed to parent.</param>
    public Vector3AngleEaser(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Gets the shortest path between two angles
    /// </summary>
    /// <returns>Shortest path.</returns>
    /// <param name="start">Start angle.</param>
    /// <param name="end">End angle.</param>
    public override Vector3 GetRange(Vector3 start, Vector3 end) {
        // Create a vector using the closest path between the angles that happen to be Vectors
        return new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
    }
}

/// <summary>
/// Color easer.
/// </summary>
public class ColorEaser : GenericTypeEaser<Color> {
    // Keeps our generic value, size is stored, so there won't be many garbage collections
    protected Color storedValue = Color.black;

    // Constructor
    public ColorEaser(EasingFunctions.EaseType EasingMethod) : base(EasingMethod) { }

    /// <summary>
    /// Gets the range between two colours (color.black - color.white)
    /// </summary>
    /// <returns>The range.</returns>
    /// <param name="start">Start Color.</param>
    /// <param name="end">End color.</param>
    public override Color GetRange(Color start, Color end) {
        // Per-channel difference; channels may go negative. Example: white to black gives -1 on r,
        // g and b.
        return end - start;
    }

    /// <summary>
    /// This sets the current value of the range based upon the current time.
    /// </summary>
    /// <param name="timePassed">Time passed.</param>
    protected override Color CalculateCurrentValue(float timePassed) {
        return GetValue(startValue, rangeValue, timePassed, animationDuration);
    }

    /// <summary>
    /// This is the return function of the Color Easer.
    /// </summary>
    /// <param name="start">Start.</param>
    /// <param name="rangeToEnd">Range to end.</param>
    /// <param name="timePassed">Time passed.</param>
    /// <param name="animDuration">Animation duration.</param>
    public override Color GetValue(Color start, Color rangeToEnd, float timePassed, float animDuration) {
        // Set the Red
        storedValue.r = easeMethod(timePassed, start.r, rangeToEnd.r, animDuration);

        // Set the Green
        storedValue.g = easeMethod(timePassed, start.g, rangeToEnd.g, animDuration);

        // Set the Blue
        storedValue.b = easeMethod(timePassed, start.b, rangeToEnd.b, animDuration);

        // Set the Alpha
        storedValue.a = easeMethod(timePassed, start.a, rangeToEnd.a, animDuration);

        // set return value
        return storedValue;
    }
}
