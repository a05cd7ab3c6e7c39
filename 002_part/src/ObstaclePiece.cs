/*
 * A loose part of an obstacle that can fall off. Init restores its starting pose and readies a
 * rigidbody; touching the ground plays a sound once and flags the owning obstacle.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObstaclePiece : MonoBehaviour 
{
	public const int Layer = 21;

	public AudioSource onHitSound;

	public bool dostuff;

	protected Rigidbody myRigidbody;

	public bool enableErrorDetection = true;
	
	protected Obstacle owner;
	
	private Vector3 startPosition;
	private Quaternion startRotation;
	
	protected bool pieceHitSoundPlayed;

	void Awake()
	{
		startPosition = this.transform.localPosition;
		startRotation = this.transform.localRotation;
	}

	void Update()
	{
		// Setting dostuff in the inspector makes Update, which also runs in edit mode, pick up
		// this object's AudioSource and clear the flag.
		if (dostuff)
		{
			dostuff = false;
			onHitSound = GetComponent<AudioSource>();
		}
	}

	public virtual void Init(Obstacle pieceOwner, bool enablePhysics)
	{
		owner = pieceOwner;
		transform.localPosition = startPosition;
		transform.localRotation = startRotation;

		if (myRigidbody == null)
		{
			myRigidbody = gameObject.AddComponent<Rigidbody>();
		}
		
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;
		myRigidbody.isKinematic = !enablePhysics;
		myRigidbody.mass = 1;
		myRigidbody.drag = 0.05f;
		myRigidbody.angularDrag = 0.05f;

		pieceHitSoundPlayed = false;
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.gameObject.layer == ObstacleCourse.groundLayer)
		{
			if (!pieceHitSoundPlayed && onHitSound != null)
			{
				pieceHitSoundPlayed = true;
				onHitSound.Play();
			}
			
			// Only the first piece to land raises an error, so one obstacle counts once however
			// many of its pieces fall.
			if (!owner.IsInError && enableErrorDetection)
			{
				owner.SetErrorState();

				CourseErrors.AddObstaclePieceError();
			}
		}
	}
}
