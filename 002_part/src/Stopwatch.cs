using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Times a run in game seconds from StartTime to StopTime, and shows the time on timeText when the
/// scene gives one.
/// </summary>
public class Stopwatch : MonoBehaviour
{
	public Text timeText;

	private bool running;

	public float ElapsedTime { get; private set; }

	/// <summary>
	/// Starts again from zero.
	/// </summary>
	public void StartTime()
	{
		ElapsedTime = 0f;
		running = true;
	}

	public void StopTime()
	{
		running = false;
	}

	/// <summary>
	/// Runs in Update, so everything reading the time in LateUpdate sees this frame's value.
	/// </summary>
	void Update()
	{
		if (running)
		{
			ElapsedTime += Time.deltaTime;
		}

		if (timeText != null)
		{
			timeText.text = ElapsedTime.ToString("F3");
		}
	}
}
