/*
 * Turns dragging across the horse into a stroking task. A press starts the reaction sound and
 * stroke animation. Each pressed frame with a ray hit moves the particles to the hit point and
 * adds the screen distance moved to a progress total, and the care ends once that total reaches
 * strokeCompleteDistance. Enable resets progress and switches the camera to the horse's stroke
 * options, while release, cancel and Disable reset the animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrokeCare : HorseCare.HorseCareItem
{
	public GameObject strokeParticlesParent;

	public float strokeCompleteDistance;

	private float distanceCompleted;

	public Scrollbar completionScrollRect;

	public AudioSource strokeSound;

	public AudioSource strokeReactionSound;

	private HorseData currentCareHorse;

	public override bool OnPressDown(InputData input)
	{
		if (base.OnPressDown(input))
		{
			strokeReactionSound.Play();
			currentCareHorse.horseCareAnimator.SetStrokeState();
			return true;
		}
		return false;
	}

	public override bool OnReleased(InputData input)
	{
		if (base.OnReleased(input))
		{
			strokeReactionSound.Stop();
			currentCareHorse.horseCareAnimator.ResetHorseCareType();
			return true;
		}
		return false;
	}

	public override void CancelInput()
	{
		base.CancelInput();
		strokeReactionSound.Stop();
		// Cancel may arrive when no horse is set, before Enable or after Disable.
		if (currentCareHorse != null)
		{
			currentCareHorse.horseCareAnimator.ResetHorseCareType();
		}
	}

	public override bool OnPressed(InputData input)
	{
		if (base.OnPressed(input) && base.enabled)
		{
			RaycastHit hitInfo;
			if (GetHorseHit(input, out hitInfo))
			{
				strokeParticlesParent.transform.position = hitInfo.point;
				// Pixels moved since the previous position; a move of more than 2 px starts the
				// loop sound.
				float magnitude = (input.ScreenPosition - previousPosition).magnitude;
				if (magnitude > 2f && !strokeSound.isPlaying)
				{
					strokeSound.Play();
				}
				distanceCompleted += magnitude;
				previousPosition = input.ScreenPosition;
				// For example, 250 px stroked against a 1000 px target sets the bar to 0.25.
				completionScrollRect.size = distanceCompleted / strokeCompleteDistance;
				if (distanceCompleted >= strokeCompleteDistance)
				{
					OnHorseCareEnded();
					TrackingEvents.HorseStrokeEvent();
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public override void Disable()
	{
		strokeReactionSound.Stop();
		completionScrollRect.gameObject.SetActive(false);
		if (currentCareHorse != null)
		{
			currentCareHorse.horseCareAnimator.ResetHorseCareType();
			currentCareHorse = null;
		}
		base.enabled = false;
	}

	public override bool Enable(HorseData horse)
	{
		completionScrollRect.gameObject.SetActive(true);
		distanceCompleted = 0f;
		completionScrollRect.size = 0f;
		currentCareHorse = horse;
		PlayerCamera.Instance.UpdateFromController(false, false, 0f, 0f, 0f, true);
		PlayerCamera.Instance.SetControlOptions(horse.strokeCareCamOptions, null);
		base.enabled = true;
		return true;
	}
}
