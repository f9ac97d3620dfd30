// Stand-in for the IronSource ads SDK: after init an ad is always at hand; showing one "plays" it and reports it
// opened, rewarded (for a rewarded video) and closed on later frames through IronSourceEvents.
using System;
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    static IronSource() => EngineDriver.OnReset += () => { Agent.initialized = Agent.interstitialReady = Agent.BannerShown = false; IronSourceEvents.Clear(); };

    bool initialized, interstitialReady;
    public bool BannerShown { get; private set; }

    public void init(string appKey, params string[] adUnits)
    {
        initialized = true;
        EngineDriver.Later(() => IronSourceEvents.RewardedAvailability(true));
    }

    public bool isRewardedVideoAvailable() => initialized;

    public void showRewardedVideo(string placementName = null)
    {
        if (!initialized) { EngineDriver.Later(() => IronSourceEvents.RewardedShowFailed(NoAds)); return; }
        EngineDriver.Later(() =>
        {
            IronSourceEvents.RewardedOpened();
            EngineDriver.Later(() =>
            {
                IronSourceEvents.Rewarded(new IronSourcePlacement(placementName ?? "DefaultRewardedVideo", "Reward", 1));
                EngineDriver.Later(IronSourceEvents.RewardedClosed);
            });
        });
    }

    public void loadInterstitial() => EngineDriver.Later(() =>
    {
        if (initialized) { interstitialReady = true; IronSourceEvents.InterstitialReady(); }
        else IronSourceEvents.InterstitialLoadFailed(new IronSourceError(510, "Load failed: the SDK is not initialized"));
    });

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial(string placementName = null)
    {
        if (!interstitialReady) { EngineDriver.Later(() => IronSourceEvents.InterstitialShowFailed(NoAds)); return; }
        interstitialReady = false;
        EngineDriver.Later(() => { IronSourceEvents.InterstitialOpened(); EngineDriver.Later(IronSourceEvents.InterstitialClosed); });
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) => EngineDriver.Later(() =>
    {
        BannerShown = initialized;
        if (initialized) IronSourceEvents.BannerLoaded();
    });

    public void hideBanner() => BannerShown = false;

    static IronSourceError NoAds => new IronSourceError(509, "Show failed: no ads to show");
}

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action onBannerAdLoadedEvent;

    internal static void RewardedAvailability(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RewardedOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
    internal static void Rewarded(IronSourcePlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
    internal static void RewardedClosed() => onRewardedVideoAdClosedEvent?.Invoke();
    internal static void RewardedShowFailed(IronSourceError error) => onRewardedVideoAdShowFailedEvent?.Invoke(error);
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialLoadFailed(IronSourceError error) => onInterstitialAdLoadFailedEvent?.Invoke(error);
    internal static void InterstitialOpened() => onInterstitialAdOpenedEvent?.Invoke();
    internal static void InterstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
    internal static void InterstitialShowFailed(IronSourceError error) => onInterstitialAdShowFailedEvent?.Invoke(error);
    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();

    internal static void Clear()
    {
        onRewardedVideoAvailabilityChangedEvent = null; onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null; onRewardedVideoAdShowFailedEvent = null;
        onInterstitialAdReadyEvent = onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = onBannerAdLoadedEvent = null;
        onInterstitialAdLoadFailedEvent = onInterstitialAdShowFailedEvent = null;
    }
}

public class IronSourcePlacement
{
    readonly string placementName, rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount) { this.placementName = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
    public string getPlacementName() => placementName;
    public string getRewardName() => rewardName;
    public int getRewardAmount() => rewardAmount;
}

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => code + " : " + description;
}

public class IronSourceBannerSize { public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize(); }
public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }
