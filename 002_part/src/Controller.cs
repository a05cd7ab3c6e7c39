/*
 * Collects steering input for the horse. Each physics step, Turn comes from filtered accelerometer
 * tilt, and Move is reset to zero unless an external move or brake is being held. ExternalMove and
 * ExternalBrake hold Move at +1 or -1 until EndExternalMove, and ExternalJump sets the jump flag.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
	/// <summary>
	/// Number of ExternalBrake calls since the last ResetBrakeInputsCount.
	/// </summary>
	public int BrakeInputs { get; private set; }

	public bool SetUpJump
	{
		get
		{
			return keyboardJump || uiJump;
		}
	}

	/// <summary>
	/// Reading Jump clears the external jump flag, so one press yields one jump. SetUpJump reads
	/// the same flag without clearing it.
	/// </summary>
	public bool Jump
	{
		get
		{
			bool result = keyboardJump || uiJump;
			uiJump = false;
			return result;
		}
	}

	public float Turn { get; private set; }

	public float Move { get; private set; }

	public bool CameraFreeLook { get; private set; }

	public float LookX { get; private set; }

	public float LookY { get; private set; }

	public float editorInputSensibility = 10f;

	public float editorInputGravity = 2f;

	public float AccelerometerTurnThreshold = 0.05f;

	[Range(0.0001f, 1f)]
	public float AccelerometerFilter = 0.85f;

	public AnimationCurve TurnSensorCurve;

	private Vector3 filteredAcceleration;

	private bool keyboardJump;

	private bool uiJump;

	private bool extMovement;

	private void FixedUpdate()
	{
		if (!extMovement)
		{
			Move = 0f;
		}
		Turn = 0f;
		// Below the threshold the filter restarts from zero and Turn stays 0; for example, x =
		// 0.03 with threshold 0.05. Above it, each step moves the filtered value a fraction
		// AccelerometerFilter of the way toward the new reading (0.85 by default), and
		// TurnSensorCurve maps the filtered x to Turn.
		if (Mathf.Abs(Input.acceleration.x) >= AccelerometerTurnThreshold)
		{
			filteredAcceleration = Vector3.Lerp(filteredAcceleration, Input.acceleration, AccelerometerFilter);
			Turn = TurnSensorCurve.Evaluate(filteredAcceleration.x);
		}
		else
		{
			filteredAcceleration = Vector3.zero;
		}
	}

	public void ResetBrakeInputsCount()
	{
		BrakeInputs = 0;
	}

	public void ExternalMove()
	{
		Move = 1f;
		extMovement = true;
	}

	public void ExternalBrake()
	{
		BrakeInputs++;
		Move = -1f;
		extMovement = true;
	}

	public void ExternalJump(bool down)
	{
		if (down)
		{
			uiJump = true;
		}
		else
		{
			uiJump = false;
		}
	}

	public void EndExternalMove()
	{
		extMovement = false;
	}
}
