/*
 * Wraps two PlayFab leaderboard calls: GetLeaderBoard stores one page of entries in playerList,
 * and UpdatePlayerStatistic sets one statistic through a cloud script. Both log failures through
 * PlayFabError.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections.Generic;

public class Leaderboard : MonoBehaviour {
    public List<PlayerLeaderboardEntry> playerList;
    public void GetLeaderBoard(int startPos, string statisticName, int maxResultCount = 0)
    {
        var request = new GetLeaderboardRequest();
        // A count of zero or less leaves MaxResultsCount unset, so the server's default page size
        // applies.
        if (maxResultCount > 0) request.MaxResultsCount = maxResultCount;
        request.StartPosition = startPos;
        request.StatisticName = statisticName;
        PlayFabClientAPI.GetLeaderboard(request,
            success =>
            {
                Debug.Log(success.Leaderboard.Count);
                // Assigned in the callback, so playerList still holds the previous page until the
                // response arrives.
                playerList = success.Leaderboard;
            },
            PlayFabError);
    }

    public void UpdatePlayerStatistic(string statisticName, int value)
    {
        // Sent as a one-element list to the UpdatePlayerStatistic cloud script rather than through
        // a direct client statistics call.
        var statistics = new List<StatisticUpdate>();
        statistics.Add(new StatisticUpdate { StatisticName = statisticName, Value = value });
        
        var cloudScriptRequest = new ExecuteCloudScriptRequest
        {
            FunctionName = "UpdatePlayerStatistic",
            FunctionParameter = statistics
        };

        PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest,
            success =>
            {
                Debug.Log("UpdateSuccess");
            }, PlayFabError);

    }

    private void PlayFabError(PlayFabError error)
    {
        // Only logs; callers get no failure signal, and playerList is left as it was.
        Debug.LogWarning("Something went wrong ask Riley what this means. :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }
}
