/*
 * Gives one hoof its effects. Initialize clones the particle system under this foot and subscribes
 * to the parent HorseAnimator's foot events. Only events matching footId emit particlesPerHit
 * particles and play the foot sound.
 */
using UnityEngine;

public class HorseFootEffects : MonoBehaviour
{
	public int footId;

	public int particlesPerHit = 15;

	private HorseAnimator hAnimator;

	private ParticleSystem particles;

	private AudioSource footSound;

	private bool isInit;

	public void Initialize(ParticleSystem hoofParticles)
	{
		// Repeated calls are ignored, preventing duplicate particle clones and double
		// subscription.
		if (!isInit)
		{
			particles = Object.Instantiate(hoofParticles);
			particles.transform.SetParent(base.transform);
			particles.transform.localPosition = Vector3.zero;
			particles.transform.localRotation = Quaternion.identity;
			footSound = GetComponent<AudioSource>();
			hAnimator = GetComponentInParent<HorseAnimator>();
			hAnimator.OnFootHit += OnGroundHit;
			isInit = true;
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes only if Initialize ran, since hAnimator is unset otherwise.
		if (isInit)
		{
			hAnimator.OnFootHit -= OnGroundHit;
		}
	}

	private void OnGroundHit(int footHit)
	{
		if (isInit && footHit == footId)
		{
			particles.Emit(particlesPerHit);
			footSound.Play();
		}
	}
}
