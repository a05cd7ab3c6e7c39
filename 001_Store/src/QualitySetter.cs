/*
 * Picks a quality level from memory and screen size at startup, then waits for a resource before
 * loading scene 1. Thresholds are checked in order: low if memory is under 400 MB or the longer
 * screen side is under 800, medium if under 800 MB or 1200, otherwise high.
 */
using UnityEngine;
using System.Collections;

public class QualitySetter : MonoBehaviour {
	
	private void Awake()
	{
		Debug.Log("QualitySetter: Awake (V" + Application.version + ")");

		if (SystemInfo.systemMemorySize < 400 || Mathf.Max(Screen.height, Screen.width) < 800)
		{
			SetQualityLevel("low");
		}
		else if (SystemInfo.systemMemorySize < 800 || Mathf.Max(Screen.height, Screen.width) < 1200)
		{
			SetQualityLevel("medium");
		}
		else
		{
			SetQualityLevel("high");
		}

		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		StartCoroutine(Load());
	}
	
	private void SetQualityLevel(string _level)
	{
		Debug.Log("QualitySetter: SetQualityLevel(" + _level + ")");
		
		string[] qualities = QualitySettings.names;
		
		// Names must match exactly; an unknown level leaves the quality unchanged.
		for (int i = 0; i < qualities.Length; i++)
		{
			if (_level.CompareTo(qualities[i]) == 0)
			{
				QualitySettings.SetQualityLevel(i);
				break;
			}
		}
	}

	private IEnumerator Load()
	{
		Debug.Log("QualitySetter:  Load()");

		bool testResourceLoaded = false;

		// Polls every 0.5 s until Resources.Load("test") finds an asset.
		while (!testResourceLoaded)
		{
			if (Resources.Load("test") != null)
			{
				testResourceLoaded = true;
			}
			else
			{
				Debug.Log("QualitySetter: test not found yet");
			}

			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(0f);
		
		Debug.Log("QualitySetter: LoadLevel(1)");
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
