using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player ranks by experience, listed in ascending order of the experience they need.
/// </summary>
[CreateAssetMenu(fileName = "RankConfig", menuName = "Configs/RankConfig")]
public class RankConfig : ScriptableObject
{
    [Serializable]
    public class rank
    {
        public int experience;
        public Sprite rankIcon;
    }

    public List<rank> ranks = new List<rank>();

    /// <summary>
    /// The highest rank reached; experience below the first rank still gets the first.
    /// </summary>
    public rank GetRank(int exp)
    {
        return ranks.LastOrDefault(r => exp >= r.experience) ?? ranks.FirstOrDefault();
    }
}
