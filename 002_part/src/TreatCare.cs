/*
 * Lets the player feed a horse an apple, which Enable allows only while the horse's care animation
 * is idle. Enable spawns the apple at a screen fraction, makes the horse look at it and subscribes
 * EatTreat to the animator's TreatEaten event. A press must start on the apple; dragging then
 * moves it, and once it is close enough to the mouth on screen the horse starts eating and the
 * apple stops following. TreatEaten sets a flag that the next Update turns into the end of care.
 */
using UnityEngine;

public class TreatCare : HorseCare.HorseCareItem
{
	public GameObject appleTreat;

	public GameObject particlesParent;

	public ParticleSystem[] appleParticles;

	public AudioSource teasingAppleSound;

	public AudioSource appleEatSound;

	public float treatMinDistanceFromMouth;

	public float treatMinDistanceFromCamera;

	public float treatEatDepth;

	public Vector3 treatSpawnPosition;

	private HorseData horseToTreat;

	private bool eatingApple;

	private bool munchApple;

	/// <summary>
	/// Screen diagonal in pixels, read once when the type initializes; it scales screen distances
	/// to roughly 0 to 1.
	/// </summary>
	private static readonly float diagonal = Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width);

	private void MoveTreat(Vector3 screenPosition)
	{
		float magnitude = (Camera.main.WorldToScreenPoint(horseToTreat.mouthTransform.position) - screenPosition).magnitude;
		float relativeDistance = magnitude / diagonal;
		// Depth lerps from the mouth's depth minus treatMinDistanceFromMouth at relativeDistance 0
		// to treatMinDistanceFromCamera at 1. For example, a point 500 px from the mouth on a 2000
		// px diagonal gives 0.25, a quarter of the way.
		float z = Mathf.Lerp(Mathf.Abs(horseToTreat.mouthTransform.position.z - Camera.main.transform.position.z - treatMinDistanceFromMouth), treatMinDistanceFromCamera, relativeDistance);
		Vector3 position = screenPosition;
		position.z = z;
		appleTreat.transform.position = Camera.main.ScreenToWorldPoint(position);
		if (!eatingApple)
		{
			horseToTreat.horseCareAnimator.SetLookAtPosition(appleTreat.transform.position);
			// With treatEatDepth at 0.05 and a 2000 px diagonal, eating starts within 100 px of
			// the mouth.
			if (relativeDistance < treatEatDepth)
			{
				horseToTreat.horseCareAnimator.EatApple();
				eatingApple = true;
			}
		}
	}

	private void Update()
	{
		// Needs both the drag reaching the mouth and the animator's TreatEaten event; it then
		// hides the apple and plays the particles.
		if (eatingApple && munchApple)
		{
			horseToTreat.horseCareAnimator.SetLookAt(false);
			horseToTreat.horseCareAnimator.StopEatApple();
			horseToTreat.horseCareAnimator.ResetHorseCareType();
			TrackingEvents.HorseFedEvent();
			OnHorseCareEnded();
			munchApple = false;
			appleTreat.SetActive(false);
			foreach (ParticleSystem particleSystem in appleParticles)
			{
				particleSystem.Play();
			}
		}
	}

	private void EatTreat()
	{
		appleEatSound.Play();
		munchApple = true;
	}

	public override void Disable()
	{
		base.enabled = false;
		teasingAppleSound.Stop();
		appleTreat.SetActive(false);
		if (horseToTreat != null)
		{
			horseToTreat.horseCareAnimator.SetLookAt(false);
			horseToTreat.horseCareAnimator.ResetHorseCareType();
			horseToTreat.horseCareAnimator.TreatEaten -= EatTreat;
		}
		horseToTreat = null;
	}

	public override bool Enable(HorseData horse)
	{
		if (horse != null && horse.horseCareAnimator.IsCareIdle())
		{
			teasingAppleSound.Play();
			horseToTreat = horse;
			base.enabled = true;
			munchApple = false;
			eatingApple = false;
			appleTreat.SetActive(true);
			// The particles follow the mouth, so the burst in Update plays there.
			particlesParent.transform.SetParent(horse.mouthTransform);
			particlesParent.transform.localPosition = Vector3.zero;
			horseToTreat.horseCareAnimator.SetLookAt(true);
			horseToTreat.horseCareAnimator.SetAppleEatState();
			horseToTreat.horseCareAnimator.TreatEaten += EatTreat;
			horseToTreat.horseCareAnimator.SetLookAtPosition(appleTreat.transform.position);
			// treatSpawnPosition holds screen fractions; for example, (0.5, 0.2) on 1920x1080
			// gives (960, 216).
			float y = Screen.height * treatSpawnPosition.y;
			float x = Screen.width * treatSpawnPosition.x;
			MoveTreat(new Vector3(x, y));
			return true;
		}
		return false;
	}

	public override bool OnPressed(InputData input)
	{
		if (base.OnPressed(input) && !eatingApple && base.enabled)
		{
			MoveTreat(input.ScreenPosition);
			return true;
		}
		return false;
	}

	public override bool OnPressDown(InputData input)
	{
		RaycastHit hitInfo;
		// Presses that miss the apple's collider are not passed to the base handler.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(input.ScreenPosition), out hitInfo) && hitInfo.collider.gameObject == appleTreat)
		{
			return base.OnPressDown(input);
		}
		return false;
	}
}
