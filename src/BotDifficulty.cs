using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Bot skill by the player's experience: the last level whose minExperience the player has reached applies.
/// </summary>
[Serializable]
public class BotDifficulty
{
    public List<DifficultySettings> levels = new List<DifficultySettings>();

    public DifficultySettings GetDifficultySettings(int exp)
    {
        return levels.LastOrDefault(level => exp >= level.minExperience);
    }
}

[Serializable]
public struct DifficultySettings
{
    public int minExperience;
    public float ratio;
    public float displacement;
}
