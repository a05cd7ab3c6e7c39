/*
 * Animates the options start button in and out by moving it below its resting position. Init hides
 * it and stores the resting position. SetState records the state, and Update then moves
 * counterStartButton toward 0.5 s in the start state or back toward 0 otherwise, deactivating the
 * button once it reaches 0.
 */
using UnityEngine;

public class OptionsMenuUI : MonoBehaviour
{
	public GameObject objStartButton;

	private OptionsMenu.State state;
	private float counterStartButton;
	private const float timeFadeStartButton = 0.5f;
	Vector3 posStartButton;

	private float lockCounter;
	private float lockDuration = 0.7f;

	// Update is called once per frame
	void Update ()
	{
		if (state == OptionsMenu.State.full && lockCounter > 0f)
		{
			lockCounter -= Time.deltaTime;
		}

		// start button
		if (state != OptionsMenu.State.start && objStartButton.activeSelf)
		{
			// Offset is (1 - counter / 0.5) * 200 units downward: 0.5 s gives 0, 0.25 s gives 100,
			// and a counter near 0 gives almost 200.
			counterStartButton -= Time.deltaTime;

			if (counterStartButton <= 0f)
			{
				counterStartButton = 0f;
				objStartButton.SetActive(false);
			}
			else
			{
				(objStartButton.transform as RectTransform).position = new Vector3(posStartButton.x, posStartButton.y - (1f - counterStartButton / timeFadeStartButton) * 200, posStartButton.z);
			}
		}
		else if (state == OptionsMenu.State.start && counterStartButton < timeFadeStartButton)
		{
			counterStartButton += Time.deltaTime;

			if (counterStartButton >= timeFadeStartButton)
			{
				counterStartButton = timeFadeStartButton;
			}

			(objStartButton.transform as RectTransform).position = new Vector3(posStartButton.x, posStartButton.y - (1f - counterStartButton / timeFadeStartButton) * 200, posStartButton.z);
		}
	}

	public void Init()
	{
		objStartButton.SetActive(false);
		posStartButton = (objStartButton.transform as RectTransform).position;
	}

	/// <summary>
	/// Only clicks on the start button act; they open the policy page.
	/// </summary>
	public void OnClick(GameObject _obj)
	{
		if (_obj == objStartButton)
		{
			OptionsMenu.ShowPolicy();
		}
	}

	public void SetState(OptionsMenu.State _state)
	{
		state = _state;		
		// Leaving the start state keeps the button active, so Update can slide it out.
		objStartButton.SetActive(state == OptionsMenu.State.start || objStartButton.activeSelf);
	}
}
