using UnityEngine;

/// <summary>
/// Bounce of a UI element's scale, stepped by its owner once per frame: from the scale it has when
/// started back to its rest scale, overshooting as the curve says.
/// </summary>
public class UIScaleAnimation : MonoBehaviour
{
	/// <summary>
	/// Share of the way from the start scale to the rest scale over normalised time; values above 1
	/// overshoot.
	/// </summary>
	public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.6f, 1.15f), new Keyframe(0.8f, 0.95f), new Keyframe(1, 1));
	public float duration = 0.4f;

	private Vector3 restScale;
	private Vector3 animationStartScale;
	private float elapsedTime;

	public RectTransform MyRectTransform { get; private set; }

	public bool AnimationRunning { get; private set; }

	/// <summary>
	/// Leaves the animation stopped. The rest scale is taken on the first call only, so a later call
	/// during a bounce does not keep the bounced scale.
	/// </summary>
	public void Init()
	{
		if (MyRectTransform == null)
		{
			MyRectTransform = GetComponent<RectTransform>();
			restScale = MyRectTransform.localScale;
		}
		AnimationRunning = false;
	}

	public void StartAnimation()
	{
		animationStartScale = MyRectTransform.localScale;
		elapsedTime = 0;
		AnimationRunning = true;
	}

	public void AnimationUpdate()
	{
		elapsedTime += Time.deltaTime;
		float t = Mathf.Clamp01(elapsedTime / duration);

		MyRectTransform.localScale = animationStartScale + (restScale - animationStartScale) * scaleCurve.Evaluate(t);

		if (t >= 1)
		{
			AnimationRunning = false;
		}
	}
}
