/*
 * Defines a Unity asset, created from the Configs > Game Config menu, that holds a single GameData
 * graph saved through Odin's SerializedScriptableObject. GameData groups matchmaking, progression
 * and match settings, and the match settings nest the boat and shark tuning values.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "Configs/Game Config", fileName = "NewGameConfig")]
public class GameConfig : SerializedScriptableObject
{
    /// <summary>
    /// Unity and Odin serialize this public field, and each nested class carries
    /// [System.Serializable] so it is saved inline within the asset.
    /// </summary>
    public GameData gameData;
}

[System.Serializable]
public class GameData
{
    public MatchMakingConfig MatchMaking;
    public ProgressionConfig Progression;
    public MatchConfig Match;
}

[System.Serializable]
public class MatchMakingConfig
{
    public float serverSearchTime;
    public float randomServerChance;
}

[System.Serializable]
public class MatchConfig
{
    public float matchTime;
    public int easySharkGames;
    public int firstBoatEvolution;
    public int secondBoatEvolution;

    public BotDifficulty botDifficulty;

    public float pickUpSpawnRate;

    public int winBuffAmount;
    public float respawnTimer;

    public int botScoreNerf;
    public BoatConfig boat;
    public SharkConfig shark;

    public float continueDelay;

    public List<string> botNameList;
}

[System.Serializable]
public class BoatConfig
{
    public float baseSpeed;
    public float speedIncreasePerLevel;
}

[System.Serializable]
public class SharkConfig
{
    public int baseHealth;
    public int healthIncreasePerLevel;

    public float baseSpeed;
    public float speedIncreasePerLevel;
}

[System.Serializable]
public class ProgressionConfig
{
    public int rewardedAdSPReward;
    public float rewardedScoreMult;
}
