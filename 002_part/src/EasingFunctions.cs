using System.Collections.Generic;

/// <summary>
/// Easing functions in Penner's form (t time, b start, c change, d duration), looked up by
/// EaseType through EaseFunction.
/// </summary>
public static class EasingFunctions {

    public enum EaseType {
        Linear
    }

    public delegate float Ease(float t, float b, float c, float d);

    public static readonly Dictionary<EaseType, Ease> EaseFunction = new Dictionary<EaseType, Ease> {
        { EaseType.Linear, Linear }
    };

    /// <summary>
    /// Constant rate: halfway through d gives b + c / 2.
    /// </summary>
    public static float Linear(float t, float b, float c, float d) {
        return c * t / d + b;
    }
}
