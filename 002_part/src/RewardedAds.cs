/*
 * Wraps the IronSource ad SDK in a scene singleton. Awake stores the instance, initializes the
 * rewarded video and interstitial units and subscribes every handler, so the static Show methods
 * work only after it has run. Callers pass a reward delegate, which is kept in a per-reward field
 * and fired once when the SDK reports a reward with the matching name. Opening either ad type
 * mutes the mixer's exposed master volume and closing restores it, and each closed interstitial
 * requests the next one.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class RewardedAds : MonoBehaviour
{
	public delegate void Rewarded();

	private Rewarded DoubleCoinAmountRewardCallback;

	private Rewarded ChangeNameRewardCallback;

	public AudioMixerGroup mainAudio;

	public string ironSourceAndroidAppId;

	public string ironSourceAmazonAppId;

	public string ironSourceiOSAppId;

	/// <summary>
	/// Set in Awake; the static Show methods dereference it, so calling them before Awake throws.
	/// </summary>
	private static RewardedAds instance;

	public static bool IsRewardedVideoAvailable
	{
		get;
		private set;
	}

	private void Awake()
	{
		Debug.Log("RewardedAds Awake");
		instance = this;
		// Passes an initial not-paused state to the SDK before init.
		OnApplicationPause(false);
		IronSource.Agent.init(ironSourceAndroidAppId, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialClose;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialOpened;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialFailedLoad;
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialReady;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFailed;
		IronSource.Agent.validateIntegration();
		Debug.Log("RewardedAds Awake Finished");
	}

	private void Start()
	{
		IronSource.Agent.loadInterstitial();
	}

	private void InterstitialShowFailed(IronSourceError error)
	{
		Debug.LogError(error.getDescription());
	}

	private void InterstitialFailedLoad(IronSourceError error)
	{
		Debug.LogError(error.getDescription());
	}

	private void InterstitialReady()
	{
		Debug.Log("interstitial ad is ready");
	}

	private void InterstitialClose()
	{
		mainAudio.audioMixer.SetFloat("mastervolume", 0f);
		// Preloads the next interstitial so one is ready for the following show.
		IronSource.Agent.loadInterstitial();
	}

	private void InterstitialOpened()
	{
		// -80 dB is the lowest mixer level, which silences game audio while the ad plays; the
		// close handlers put it back to 0 dB.
		mainAudio.audioMixer.SetFloat("mastervolume", -80f);
	}

	private void RewardedVideoAdOpenedEvent()
	{
		mainAudio.audioMixer.SetFloat("mastervolume", -80f);
	}

	private void RewardedVideoAdClosedEvent()
	{
		mainAudio.audioMixer.SetFloat("mastervolume", 0f);
	}

	private void RewardedVideoAvailabilityChangedEvent(bool available)
	{
		IsRewardedVideoAvailable = available;
	}

	private void RewardedVideoAdStartedEvent()
	{
		Debug.Log("Rewarded video started");
	}

	private void RewardedVideoAdEndedEvent()
	{
		Debug.Log("Rewarded video ended");
	}

	private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		Debug.Log(placement.getRewardName());
		// Reward names are compared case-insensitively, and each callback is cleared after firing
		// so a later reward of the same name cannot pay out twice.
		if (placement.getRewardName().Equals("Doubling_Coins", StringComparison.OrdinalIgnoreCase) && DoubleCoinAmountRewardCallback != null)
		{
			DoubleCoinAmountRewardCallback();
			DoubleCoinAmountRewardCallback = null;
			Debug.Log("CallbackCalled");
		}
		if (placement.getRewardName().Equals("Change Name", StringComparison.OrdinalIgnoreCase) && ChangeNameRewardCallback != null)
		{
			ChangeNameRewardCallback();
			ChangeNameRewardCallback = null;
			Debug.Log("CallbackCalled");
		}
	}

	/// <summary>
	/// Only logs; a pending reward callback stays stored until the next Show call replaces it.
	/// </summary>
	private void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		Debug.Log(error.getDescription());
	}

	public static void ShowDoubleCoinAmountAd(Rewarded onRewardCallback)
	{
		// Replaces any earlier pending callback before the placement is shown.
		instance.DoubleCoinAmountRewardCallback = onRewardCallback;
		IronSource.Agent.showRewardedVideo("DoublingRewardedVideo");
	}

	public static void ShowChangeNameAd(Rewarded onRewardCallback)
	{
		instance.ChangeNameRewardCallback = onRewardCallback;
		IronSource.Agent.showRewardedVideo("DefaultRewardedVideo");
	}

	private void OnApplicationPause(bool pause)
	{
		IronSource.Agent.onApplicationPause(pause);
	}
}
