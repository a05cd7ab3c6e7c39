using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the earned stars one after another: stars[0] for the first star and so on.
/// </summary>
public class StarsAnimation : MonoBehaviour
{
	public GameObject[] stars;
	public float delayBetweenStars = 0.3f;

	/// <summary>
	/// Hides all stars, then after delay seconds of real time switches on the first 'earned' ones.
	/// </summary>
	public void SetStars(int earned, float delay)
	{
		StopAllCoroutines();

		foreach (var star in stars)
		{
			star.SetActive(false);
		}

		StartCoroutine(ShowStars(earned, delay));
	}

	IEnumerator ShowStars(int earned, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);

		for (int i = 0; i < earned && i < stars.Length; i++)
		{
			stars[i].SetActive(true);

			yield return new WaitForSecondsRealtime(delayBetweenStars);
		}
	}
}
