using UnityEngine;

/// <summary>
/// One tutorial hint. TutorialManager shows it by switching its object on, so steps are held
/// inactive in the scene. A completed step is stored in PlayerPrefs under its object name and never
/// shows again.
/// </summary>
public class TutorialStep : MonoBehaviour
{
	/// <summary>
	/// A disabled step is not shown; callers switch it by game progress.
	/// </summary>
	public bool isEnabled = true;

	public TutorialStep nextTutorialStep;

	public TutorialStep NextTutorialStep
	{
		get { return nextTutorialStep; }
	}

	public bool IsOpen
	{
		get { return gameObject.activeSelf; }
	}

	public bool IsCompleted
	{
		get { return PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1; }
	}

	string PlayerPrefsKey
	{
		get { return "tutorial_" + name; }
	}

	/// <summary>
	/// Saved at once, so the step stays done after a restart. An open step is hidden; the next one
	/// is left to the caller.
	/// </summary>
	public void SetCompleted()
	{
		PlayerPrefs.SetInt(PlayerPrefsKey, 1);
		PlayerPrefs.Save();

		if (IsOpen)
		{
			gameObject.SetActive(false);
		}
	}
}
