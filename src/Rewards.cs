/*
 * Forwards reward grants and read-only player data updates to PlayFab cloud scripts, one method
 * per script name. Every call is fire-and-forget: success only logs, errors log PlayFab's report,
 * and nothing is returned or retried. Callers therefore get no confirmation of the outcome.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class Rewards : SerializedMonoBehaviour
{
    /// <summary>
    /// Bundles the reward list with the level being claimed, so GrantLevelUpRewards sends both in
    /// one FunctionParameter object.
    /// </summary>
    public class LevelUpRewardsData
    {
        public List<string> RewardList;
        public int LevelToClaim;
    }

    public void GrantAdRewards(List<string> bundleList)
    {
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "GrantAdRewards",
            FunctionParameter = bundleList
        };
        PlayFabClientAPI.ExecuteCloudScript(request, success =>
        {
            Debug.Log("Grant Bundle Called Successfully");

        }, error =>
        {
            Debug.Log(error.GenerateErrorReport());
        });
    }
    
    public void GrantQuestRewards(List<string> rewardList)
    {
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "GrantQuestRewards",
            FunctionParameter = rewardList
        };
        PlayFabClientAPI.ExecuteCloudScript(request, success =>
        {
            Debug.Log("Grant Quest Rewards Called Successfully");

        }, error =>
        {
            Debug.Log(error.GenerateErrorReport());
        });
    }
    
    public void GrantLevelUpRewards(List<string> rewardList, int levelToClaim)
    {
        LevelUpRewardsData level = new LevelUpRewardsData();
        level.RewardList = rewardList;
        level.LevelToClaim = levelToClaim;
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "GrantLevelUpRewards",
            FunctionParameter = level
        };
        PlayFabClientAPI.ExecuteCloudScript(request, success =>
        {
            Debug.Log("Grant Level Up Rewards Called Successfully");

        }, error =>
        {
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// The client API cannot write read-only player data, so the key/value pairs go through the
    /// UpdateReadOnlyData cloud script instead.
    /// </summary>
    public void SetPlayerReadOnlyData(Dictionary<string, string> data)
    {
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "UpdateReadOnlyData",
            FunctionParameter = data
        };
        PlayFabClientAPI.ExecuteCloudScript(request, success =>
        {
            Debug.Log("Update Read Only Data Called Successfully");

        }, error =>
        {
            Debug.Log(error.GenerateErrorReport());
        });
    }

 
}
