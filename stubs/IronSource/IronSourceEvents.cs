// Stand-in for the ironSource Unity plug-in's event hub (IronSourceEvents): the agent stand-in raises these synchronously.
using System;

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    /// <summary>
    /// These run synchronously in the caller; the plug-in raises them when its native SDK reports
    /// back.
    /// </summary>
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
    internal static void InterstitialOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoStarted() { onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RewardedVideoEnded() { onRewardedVideoAdEndedEvent?.Invoke(); }
    internal static void RewardedVideoRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RewardedVideoClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }

    // Drops every subscriber (used by IronSourceAgent.Reset).
    internal static void Clear()
    {
        onInterstitialAdReadyEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdOpenedEvent = null;
        onInterstitialAdClosedEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
    }
}
