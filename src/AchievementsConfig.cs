using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Asset listing every achievement with its goal and reward.
/// </summary>
[CreateAssetMenu(fileName = "Achievements", menuName = "Configs/AchievementsConfig")]
public class AchievementsConfig : SerializedScriptableObject
{
    [OdinSerialize]
    private List<Achievement> achievements = new List<Achievement>();

    public List<Achievement> Achievements { get { return achievements; } }

    /// <summary>
    /// The experience milestones in ascending Amount, as the rewarded ad screen walks them.
    /// </summary>
    public List<Achievement> GetExpAchievements()
    {
        return achievements.Where(a => a.Counts == Achievement.Counter.Experience).OrderBy(a => a.Amount).ToList();
    }
}
