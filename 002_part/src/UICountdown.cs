using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts whole seconds down in real time before a run and hides itself when done.
/// </summary>
public class UICountdown : MonoBehaviour
{
	public Text countdownText;

	public bool countdownFinished { get; private set; }

	private bool running;
	private float endTime;

	public void StartCountdown(int seconds)
	{
		endTime = Time.realtimeSinceStartup + seconds;
		running = true;
		countdownFinished = false;
		countdownText.text = seconds.ToString();
	}

	void Update()
	{
		if (running)
		{
			float remaining = endTime - Time.realtimeSinceStartup;

			if (remaining > 0)
			{
				// Rounded up, so 3 seconds show 3, 2, 1.
				countdownText.text = Mathf.CeilToInt(remaining).ToString();
			}
			else
			{
				running = false;
				countdownFinished = true;
				gameObject.SetActive(false);
			}
		}
	}
}
