using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name, at once or after a delay in real time. The boot scene holds it; it is kept
/// across scene loads.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	private static SceneLoader instance;

	public static SceneLoader Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LoadScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}

	public void LoadScene(string sceneName, float delay)
	{
		StartCoroutine(DelayedLoad(sceneName, delay));
	}

	private IEnumerator DelayedLoad(string sceneName, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		SceneManager.LoadScene(sceneName);
	}
}
