/*
 * Computes a rewarded-ad payout per RewardMode from config values, the last score gain in
 * PlayerPrefs, or a weighted draw over weightedPrizes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class RewardedAdManager : MonoBehaviour
{
    public GameConfig gameConfig;
    [SerializeField]
    public List<WeightedPrize> weightedPrizes;
    [SerializeField]
    public int staticPrize;
    [SerializeField]
    public int prizeMultiplier;
    [SerializeField]
    public float jawsModePrize;
    [SerializeField]
    public float boatModePrize;

    [Serializable]
    public struct WeightedPrize 
    {
        public int amount;
        public int weight;
    }

    public float GetReward(RewardMode mode)
    {
        int prize = PlayerPrefs.GetInt("LastSPGained");

        switch (mode)
        {
            case RewardMode.MultiplyWinnings:
                // Returns only the extra amount: a last gain of 100 with multiplier 3 gives 200,
                // and a missing LastSPGained key reads 0 and gives 0.
                return prize * gameConfig.gameData.Progression.rewardedScoreMult - prize;
            case RewardMode.RandomRange:
                return GetWeightedPrize();
            case RewardMode.JawsModePrize:
                return jawsModePrize;
            case RewardMode.BoatModePrize:
            default:
                return gameConfig.gameData.Progression.rewardedAdSPReward;
        }
    }

    int GetWeightedPrize()
    {
        int totalWeight = 0;
        foreach(WeightedPrize prize in weightedPrizes)
        {
            totalWeight += prize.weight;
        }

        // The integer upper bound of Range is exclusive, so +1 draws from 1 to totalWeight
        // inclusive.
        int selected = UnityEngine.Random.Range(1, totalWeight + 1);
        int search = 0;

        // Walks a running weight sum: weights 3 and 1 give the first prize for draws 1 to 3 and
        // the second for 4; an empty list returns the default amount 0.
        return weightedPrizes.FirstOrDefault(c => (search += c.weight) >= selected).amount;
    }
}
