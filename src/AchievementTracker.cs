using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Checks achievements against the player's progress and grants the reward of each one reached, once.
/// </summary>
public class AchievementTracker : MonoBehaviour
{
    public static event Action<AchievementId, float> AchievementCompleted;

    [SerializeField] private AchievementsConfig achieveConfig;
    [SerializeField] private float alertDuration = 3f;

    public AchievementsConfig AchieveConfig { get { return achieveConfig; } }

    /// <summary>
    /// Completes the achievement if its count has reached the goal and its reward is not owned yet.
    /// </summary>
    public void RegisterAchievement(AchievementId id)
    {
        var achievement = achieveConfig.Achievements.FirstOrDefault(a => a.Id == id);
        if (achievement == null) return;

        string rewardId = achievement.Reward.ToString().Substring(1);
        if (Count(achievement.Counts) < achievement.Amount || Progress.InventoryIds.Contains(rewardId)) return;

        Service.Purchasing.GrantItem(rewardId, true, achievementName: id.ToString());
        AchievementCompleted?.Invoke(id, alertDuration);
    }

    /// <summary>
    /// After the rewarded ad adds experience, completes every experience milestone now reached.
    /// </summary>
    public void UpdateAdAchievements()
    {
        foreach (var achievement in achieveConfig.GetExpAchievements())
            RegisterAchievement(achievement.Id);
    }

    int Count(Achievement.Counter counter)
    {
        return counter == Achievement.Counter.Experience ? Service.Progress.Experience.Value : Service.Progress.FirstPlaceWins.Value;
    }
}
