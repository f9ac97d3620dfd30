using System;
using UnityEngine;

/// <summary>
/// One achievement: reaching Amount of what it counts grants the Reward store item.
/// </summary>
[Serializable]
public class Achievement
{
    public enum Counter
    {
        Experience,
        FirstPlaceWins
    }

    public AchievementId Id;
    public Counter Counts;
    public int Amount;
    public CatalogID Reward;
    public RewardOption RewardOption;
    public GameObject RewardSkin;
    public GameObject IosSkin;
    public GameObject AndroidSkin;
}
