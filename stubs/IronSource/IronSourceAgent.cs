// Stand-in for the ironSource Unity plug-in's agent (the type of IronSource.Agent): the host decides what ads are available; events are raised synchronously.
using System.Collections.Generic;

public class IronSourceAgent
{
    private static bool rewardedVideoAvailable;
    private static bool interstitialAvailable;
    private static bool interstitialReady;
    private static readonly Dictionary<string, IronSourcePlacement> placementRewards = new Dictionary<string, IronSourcePlacement>();

    public static string AppKey { get; private set; } // host hook: key passed to init, null before
    public static readonly List<string> AdUnits = new List<string>(); // host hook: ad units passed to init
    public static bool IsPaused { get; private set; } // host hook: last value passed to onApplicationPause
    public static bool IntegrationValidated { get; private set; } // host hook: validateIntegration was called
    public static int InterstitialLoads { get; private set; } // host hook: number of loadInterstitial calls
    public static readonly List<string> ShownRewardedVideos = new List<string>(); // host hook: placements of videos shown to the end
    public static readonly List<string> ShownInterstitials = new List<string>(); // host hook: placements of interstitials shown

    internal IronSourceAgent()
    {
    }

    public void init(string appKey, params string[] adUnits)
    {
        AppKey = appKey;
        AdUnits.Clear();
        if (adUnits != null)
        {
            AdUnits.AddRange(adUnits);
        }
    }

    public void validateIntegration()
    {
        IntegrationValidated = true;
    }

    public void onApplicationPause(bool isPaused)
    {
        IsPaused = isPaused;
    }

    public void loadInterstitial()
    {
        InterstitialLoads++;
        if (interstitialAvailable)
        {
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        }
        else
        {
            IronSourceEvents.InterstitialLoadFailed(new IronSourceError(1001, "Interstitial: no ads to show"));
        }
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady)
        {
            IronSourceEvents.InterstitialShowFailed(new IronSourceError(1002, "Interstitial: not ready for placement " + placementName));
            return;
        }
        ShownInterstitials.Add(placementName);
        IronSourceEvents.InterstitialOpened();
        interstitialReady = false;
        IronSourceEvents.InterstitialClosed();
    }

    public void showRewardedVideo(string placementName)
    {
        if (!rewardedVideoAvailable)
        {
            IronSourceEvents.RewardedVideoShowFailed(new IronSourceError(1003, "Rewarded video: no ads to show for placement " + placementName));
            return;
        }
        IronSourcePlacement placement;
        if (placementName == null || !placementRewards.TryGetValue(placementName, out placement))
        {
            placement = new IronSourcePlacement(placementName, placementName, 1);
        }
        ShownRewardedVideos.Add(placementName);
        IronSourceEvents.RewardedVideoOpened();
        IronSourceEvents.RewardedVideoStarted();
        IronSourceEvents.RewardedVideoEnded();
        IronSourceEvents.RewardedVideoRewarded(placement);
        IronSourceEvents.RewardedVideoClosed();
    }

    // Called by EngineLoop.Reset: whether a rewarded video is loaded; raises onRewardedVideoAvailabilityChangedEvent when the value changes
    public static void SetRewardedVideoAvailable(bool available)
    {
        if (rewardedVideoAvailable == available)
        {
            return;
        }
        rewardedVideoAvailable = available;
        IronSourceEvents.RewardedVideoAvailabilityChanged(available);
    }

    // Called by EngineLoop.Reset: whether the next loadInterstitial finds an ad (an interstitial already loaded stays ready)
    public static void SetInterstitialAvailable(bool available)
    {
        interstitialAvailable = available;
    }

    // Called by EngineLoop.Reset: the reward a placement pays; unregistered placements pay 1 of a reward named like the placement
    public static void SetPlacementReward(string placement, string rewardName, int amount)
    {
        placementRewards[placement] = new IronSourcePlacement(placement, rewardName, amount);
    }

    // Called by EngineLoop.Reset: forgets every switch, record and reward, and drops all IronSourceEvents subscribers
    internal static void Reset()
    {
        rewardedVideoAvailable = false;
        interstitialAvailable = false;
        interstitialReady = false;
        placementRewards.Clear();
        AppKey = null;
        AdUnits.Clear();
        IsPaused = false;
        IntegrationValidated = false;
        InterstitialLoads = 0;
        ShownRewardedVideos.Clear();
        ShownInterstitials.Clear();
        IronSourceEvents.Clear();
    }
}
