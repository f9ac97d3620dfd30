using System;
using UnityEngine;

/// <summary>
/// The game's ad service over the ad network: shows rewarded videos and interstitials and tells the game how
/// each ended.
/// </summary>
public class Ads : MonoBehaviour
{
    public event Action RewardedVideoAdWatchedSuccessfully;
    public event Action RewardedVideoAdShowFailed;
    public event Action RewardedVideoAdClosed;
    public event Action InterstitialAdClosed;

    void Awake()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => RewardedVideoAdWatchedSuccessfully?.Invoke();
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += error => RewardedVideoAdShowFailed?.Invoke();
        IronSourceEvents.onRewardedVideoAdClosedEvent += () => RewardedVideoAdClosed?.Invoke();
        // An interstitial that can't be shown ends like a closed one, so the game resumes either way.
        IronSourceEvents.onInterstitialAdShowFailedEvent += error => InterstitialAdClosed?.Invoke();
        IronSourceEvents.onInterstitialAdClosedEvent += () =>
        {
            InterstitialAdClosed?.Invoke();
            IronSource.Agent.loadInterstitial();
        };

        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        IronSource.Agent.loadInterstitial();
    }

    public void ShowRewardedVideoAd()
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
            IronSource.Agent.showRewardedVideo();
        else
            RewardedVideoAdShowFailed?.Invoke();
    }

    public void ShowInterstitialAd()
    {
        IronSource.Agent.showInterstitial();
    }
}
