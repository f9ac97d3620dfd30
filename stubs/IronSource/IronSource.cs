// Stand-in for the IronSource ads SDK: after init an ad is always at hand; showing one "plays" it and reports it
// rewarded (for a rewarded video) and closed, or an interstitial opened and closed, on later frames through IronSourceEvents.
using System;
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    static IronSource() => EngineDriver.OnReset += () => { Agent.initialized = Agent.interstitialReady = false; IronSourceEvents.Clear(); };

    bool initialized, interstitialReady;

    /// <summary>
    /// The app key is ignored: any value, null included, marks the SDK initialized, whereas
    /// IronSource uses it to identify the app.
    /// </summary>
    public void init(string appKey) => initialized = true;

    public bool isRewardedVideoAvailable() => initialized;

    public void showRewardedVideo()
    {
        if (!initialized) { EngineDriver.Later(() => IronSourceEvents.RewardedShowFailed(new IronSourceError())); return; }
        EngineDriver.Later(() =>
        {
            IronSourceEvents.Rewarded(new IronSourcePlacement());
            EngineDriver.Later(IronSourceEvents.RewardedClosed);
        });
    }

    public void loadInterstitial() => EngineDriver.Later(() => interstitialReady = initialized);

    public void showInterstitial()
    {
        if (!interstitialReady) { EngineDriver.Later(() => IronSourceEvents.InterstitialShowFailed(new IronSourceError())); return; }
        interstitialReady = false;
        EngineDriver.Later(() => { IronSourceEvents.InterstitialOpened(); EngineDriver.Later(IronSourceEvents.InterstitialClosed); });
    }

    /// <summary>
    /// Does nothing in this stub, unlike IronSource, which hides a banner that is showing.
    /// </summary>
    public void hideBanner() { }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;

    internal static void Rewarded(IronSourcePlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
    internal static void RewardedClosed() => onRewardedVideoAdClosedEvent?.Invoke();
    internal static void RewardedShowFailed(IronSourceError error) => onRewardedVideoAdShowFailedEvent?.Invoke(error);
    internal static void InterstitialOpened() => onInterstitialAdOpenedEvent?.Invoke();
    internal static void InterstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
    internal static void InterstitialShowFailed(IronSourceError error) => onInterstitialAdShowFailedEvent?.Invoke(error);

    internal static void Clear()
    {
        onRewardedVideoAdClosedEvent = null; onRewardedVideoAdRewardedEvent = null; onRewardedVideoAdShowFailedEvent = null;
        onInterstitialAdOpenedEvent = onInterstitialAdClosedEvent = null; onInterstitialAdShowFailedEvent = null;
    }
}

public class IronSourcePlacement { }

public class IronSourceError { }
