/*
 * Gates interstitial ad loading and showing on a static activation flag and on
 * SpecialIapHandler.adsDisabled, logging each step. Start stores the component as the shared
 * instance, which LoadNewInterstitial checks for, and requests a first load when activated. The
 * two coroutines wait interstitialDelay (120 s) or interstitialErrorDelay (20 s) before requesting
 * the next load.
 */
using UnityEngine;
using System.Collections;

public class AdmobWrapper : MonoBehaviour {

	public string								keyIOS;
	public string								keyGoogle;
	public static float							interstitialDelay = 120f;
	public static float							interstitialErrorDelay = 20f;

	private static AdmobWrapper					instance;
	private string								key;
	private int									numLoaded;

	private static bool							activated;
    private static bool                         editorMode;
    private static bool                         rewardEventHandlersSet;

    // Use this for initialization
	void Start () {
		instance = this;

		if (activated) {
			Debug.Log("AdmobWrapper: Start() - key: " + key);
			LoadNewInterstitial();
		} else {
			Debug.Log("AdmobWrapper: Start() - disabled");
		}
	}

	public void OnDestroy()
	{
	}

    private void LoadNewInterstitial()
    {
		if (!activated || SpecialIapHandler.adsDisabled) {
			Debug.Log("AdmobWrapper: LoadNewInterstitial() - not activated");
			return;
		}

		// Returns early when Start has not yet assigned the shared instance.
		if (instance == null) {
			Debug.Log("AdmobWrapper: LoadNewInterstitial() - instance == null");
			return;
		}

		// numLoaded is pre-incremented, so the first load logs nr.1, the second nr.2.
		Debug.Log("AdmobWrapper: LoadNewInterstitial() " + instance.key + " nr." + ++numLoaded);
    }

    public static void ShowIntertitial()
    {
		if (!activated || SpecialIapHandler.adsDisabled) {
			Debug.Log("AdmobWrapper: ShowIntertitial() - not activated");
			return;
		}
    }

    public IEnumerator LoadInterstitialTimer()
    {
        yield return new WaitForSeconds(interstitialDelay);
        LoadNewInterstitial();
    }

    public IEnumerator LoadInterstitialErrorTimer()
    {
        yield return new WaitForSeconds(interstitialErrorDelay);
        LoadNewInterstitial();
    }
}
