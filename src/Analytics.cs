/*
 * Sends gameplay, app-lifecycle, store, ad and retention events to PlayFab as player events, and
 * two round-completion events to Adjust. Every PlayFab event goes through PlayFabLog. PlayFabLog
 * drops events until the static CanLog flag is set by the Account.LoggedIn handler registered in
 * Awake, so Awake must run before login fires. The nested static classes are thin wrappers: each
 * builds an event name and a key/value body. The retention funnel stores a first-login timestamp
 * in user data and builds twenty points thirty seconds apart. A coroutine then logs the active
 * scene as each point passes, either from the start or resumed part-way through.
 */
using PlayFab.ClientModels;
using PlayFab;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using Sirenix.OdinInspector;
using CALDEZO;

public class Analytics : MonoBehaviour
{
    /// <summary>
    /// The login handler in Awake sets this to true. While it is false, PlayFabLog and both Adjust
    /// methods return without sending, so events raised before login are dropped rather than
    /// queued.
    /// </summary>
    public static bool CanLog;

    void Awake()
    {
        //Subscribe to Login function after PlayFab has started
        Account.LoggedIn += () =>
        {
            // Must come before the LobbyLoadTime call below, which the CanLog check in PlayFabLog
            // would otherwise drop.
            CanLog = true;

            // The load time saved under InitialLoadTime is reported once logging is allowed. The
            // stored string must parse as a float, or float.Parse throws inside this event
            // handler.
            string loadTime = CALDEZO.IO.Prefs.GetString("InitialLoadTime");

            if (!string.IsNullOrEmpty(loadTime))
            {
                AppEvents.LobbyLoadTime(float.Parse(loadTime));
            }
        };
    }

    /// <summary>
    /// Odin's Button attribute shows this method as a button in the inspector. It only asks
    /// IronSource to load an interstitial; it does not show one.
    /// </summary>
    [Button()]
    public void CallAd()
    {
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// Starts the retention funnel on a first login. It stores the current UTC time as
    /// FirstLoginTimeStamp in PlayFab user data, then begins logging from funnel index 0. The
    /// success and error callbacks are empty, so the write's outcome is ignored and logging starts
    /// either way.
    /// </summary>
    public void CommenceInitialRetentionLogs()
    {
        Dictionary<string, string> data = new Dictionary<string, string>()
        {
            { "FirstLoginTimeStamp", DateTime.UtcNow.ToString() },
        };
        var updateUserDataRequest = new UpdateUserDataRequest() { Data = data };

        PlayFabClientAPI.UpdateUserData(updateUserDataRequest,
            r => { },
            e => { }
        );

        List<DateTime> funnelPoints = GetLogTimes(DateTime.UtcNow);
        // Starting at index 0 means the first scene log happens 30 seconds from now.
        StartCoroutine(LogAtFunnelPoints(funnelPoints, 0));
    }

    /// <summary>
    /// Resumes the funnel in a later session. userData must contain FirstLoginTimeStamp, or the
    /// indexer throws KeyNotFoundException. Nothing starts once ten minutes have passed, because
    /// every funnel point is then behind.
    /// </summary>
    public void InitialRetentionContinue(Dictionary<string, UserDataRecord> userData)
    {
        string timeStampString = userData["FirstLoginTimeStamp"].Value;
        DateTime timeStamp = DateTime.Parse(timeStampString);

        // Ten minutes is the last funnel point: 20 points × 30 seconds = 600 seconds after first
        // login.
        DateTime limit = timeStamp.AddMinutes(10);

        if (DateTime.UtcNow < limit)
        {
            List<DateTime> funnelPoints = GetLogTimes(timeStamp);
            // Skips points already past so the coroutine does not log them on resume. Example: 95
            // seconds after first login, the points at 30, 60 and 90 seconds are past, so logging
            // resumes at index 3.
            int funnelCount = CalcFunnelCount(funnelPoints);

            StartCoroutine(LogAtFunnelPoints(funnelPoints, funnelCount));
        }
    }

    /// <summary>
    /// Returns the index of the first point still in the future, or 20 when all have passed. It
    /// reads indices 0 to 19, so the list needs at least twenty entries, as GetLogTimes produces.
    /// Example: points at +30s to +600s with now at +45s; index 0 has passed and index 1 has not,
    /// so the result is 1.
    /// </summary>
    public int CalcFunnelCount(List<DateTime> funnelPoints)
    {

        for (int i = 0; i < 20; i++)
        {
            DateTime logTime = funnelPoints[i];

            if (DateTime.UtcNow < logTime)
            {
                return i;
            }
        }

        return 20;
    }

    /// <summary>
    /// Builds twenty times, each 30 seconds after the previous. The first is 30 seconds after
    /// firstLoginDate and the last is ten minutes after it; firstLoginDate itself is not in the
    /// list.
    /// </summary>
    public List<DateTime> GetLogTimes(DateTime firstLoginDate)
    {
        List<DateTime> funnelPoints = new List<DateTime>();
        DateTime timeStamp = firstLoginDate;

        for (int i = 0; i < 20; i++)
        {
            timeStamp = timeStamp.AddSeconds(30);
            funnelPoints.Add(timeStamp);
        }

        return funnelPoints;
    }

    /// <summary>
    /// Polls once per real-time second and logs at most one point per poll. Several points already
    /// due are therefore caught up one per second, not all at once. WaitForSecondsRealtime ignores
    /// Time.timeScale. The coroutine stops if this object is deactivated or destroyed.
    /// </summary>
    public IEnumerator LogAtFunnelPoints(List<DateTime> points, int funnelCount)
    {
        while (funnelCount < 20)
        {
            if (DateTime.UtcNow >= points[funnelCount])
            {
                // The FunnelCount sent is the index just reached: 0 for the +30s point up to 19
                // for the +600s point.
                LogCurrentScene(funnelCount);
                funnelCount++;
            }

            yield return new WaitForSecondsRealtime(1);
        }
    }

    //================================================================
    //==============================LOGGING===========================
    //================================================================

    public static void PlayFabLog(string eventName,
        Dictionary<string, object> customData = null)
    {
        //Early out if we arent logged in//
        if (!CanLog)
        {
            return;
        }

        // customData may be null, leaving Body unset. The request is asynchronous; its result or
        // error goes only to the Unity console, and callers get nothing back.
        var customAnalytics = new WriteClientPlayerEventRequest()
        {
            Body = customData,
            EventName = eventName,
        };

        PlayFabClientAPI.WritePlayerEvent(customAnalytics,
            r => { Debug.Log("PlayFab Event Id " + r.EventId); },
            e => { Debug.LogError("PlayFab Event Id " + e.GetDetailedError()); });
    }

    public static void LogCurrentScene(int funnelCount)
    {
        // Names the scene that is active when the funnel point is reached. With several scenes
        // loaded, only the active one is reported.
        var scene = SceneManager.GetActiveScene();

        PlayFabLog("InitialRetentionLogEvent", new Dictionary<string, object> {
            { "CurrentScene", scene.name },
            { "FunnelCount", funnelCount },
        });
    }

    public static void LogAdjustRoundOne()
    {
        // Checks CanLog itself because this path does not go through PlayFabLog. Account.playerID
        // is attached as the playfab_id partner parameter.
        if (CanLog)
        {
            var adjEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_ROUND_ONE");
            adjEvent.setCallbackId("RoundOneComplete");
            adjEvent.addPartnerParameter("playfab_id", Account.playerID);

            com.adjust.sdk.Adjust.trackEvent(adjEvent);
        }
    }

    /// <summary>
    /// Same as LogAdjustRoundOne except for the event token and the callback id.
    /// </summary>
    public static void LogAdjustRoundTwo()
    {
        if (CanLog)
        {
            var adjEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_ROUND_TWO");
            adjEvent.setCallbackId("RoundTwoComplete");
            adjEvent.addPartnerParameter("playfab_id", Account.playerID);

            com.adjust.sdk.Adjust.trackEvent(adjEvent);
        }
    }

    /// <summary>
    /// Unity calls OnApplicationFocus, OnApplicationPause and OnApplicationQuit itself. Like all
    /// PlayFab events here, these are dropped before login.
    /// </summary>
    public void OnApplicationFocus(bool hasFocus)
    {
        PlayFabLog("OnApplicationFocus", new Dictionary<string, object>
        {
            { "HasFocus", hasFocus },
        });
    }

    public void OnApplicationPause(bool isPaused)
    {
        PlayFabLog("OnApplicationPause", new Dictionary<string, object>
        {
            { "IsPaused", isPaused },
        });
    }

    public void OnApplicationQuit()
    {
        PlayFabLog("OnApplicationQuit");
    }

    /// <summary>
    /// Each method sends one PlayFab event. The dictionary keys become the body field names, so
    /// renaming a key changes what analytics queries see.
    /// </summary>
    public static class Match
    {
        public static void Start(string map, string gameType, int playersInRoom)
        {
            PlayFabLog("MatchStarted", new Dictionary<string, object> {
                { "map", map },
                { "gameType", gameType },
                { "playersInRoom", playersInRoom },
            });
        }

        /// <summary>
        /// The lists are put in the body as objects, so their form in the event depends on
        /// PlayFab's serialization.
        /// </summary>
        public static void Events(float timeAsJaws, float timeAsBoat, List<float> timePerLevelBoat, float pointsPerSecond,
            bool bonusBoatCaught, int swimmersCollectedAsJaws, int swimmersCollectedAsBoat, int boatsDestroyedAsJaws, int boatsDestroyedAsBoat,
            float playerSourceScore, float otherSourceScore)
        {
            PlayFabLog("MatchEvents", new Dictionary<string, object> {
                { "timeAsJaws", timeAsJaws },
                { "timeAsBoat", timeAsBoat },
                { "timePerLevelBoat", timePerLevelBoat },
                { "pointsPerSecond", pointsPerSecond },
                { "bonusBoatCaught", bonusBoatCaught },
                { "swimmersCollectedAsJaws", swimmersCollectedAsJaws },
                { "swimmersCollectedAsBoat", swimmersCollectedAsBoat },
                { "boatsDestroyedAsJaws", boatsDestroyedAsJaws },
                { "boatsDestroyedAsBoat", boatsDestroyedAsBoat },
                { "playerSourceScore", playerSourceScore },
                { "otherSourceScore", otherSourceScore },
            });
        }

        /// <summary>
        /// score arrives here as a string, unlike the numeric scores sent by Events.
        /// </summary>
        public static void End(string map, string gameType, string result, string resultEntity, string score)
        {
            PlayFabLog("MatchEnded", new Dictionary<string, object> {
                { "map", map },
                { "gameType", gameType },
                { "matchResult", result },
                { "resultEntity", resultEntity },
                { "score", score },
            });
        }

        public static void General(string map, string gameType, TimeSpan timeFirstJaws, List<float> timePerLevelJaws)
        {
            PlayFabLog("MatchEndGeneral", new Dictionary<string, object>{
                { "map", map },
                { "gameType", gameType },
                { "timeFirstJaws", timeFirstJaws },
                { "timePerLevelJaws", timePerLevelJaws }
            });
        }

        public static void PlayerScores(List<int> playerScoreVsTime)
        {
            PlayFabLog("MatchEndGeneralPlayerScores", new Dictionary<string, object>{
                { "scoreAverages", playerScoreVsTime }
            });
        }
    }

    public static class EULA
    {
        public static void Accepted(bool accepted)
        {
            // The accepted flag is always sent under the key True, whatever its value.
            PlayFabLog("TOS_PP_EULA", new Dictionary<string, object>{
                { "True", accepted },
            });
        }
    }

    public static class Lobby
    {
        public static void EnteredStore()
        {
            PlayFabLog("EnteredStore");
        }

        public static void ClickedSupportButton()
        {
            PlayFabLog("ClickedSupport");
        }
    }

    public static class Purchases
    {
        public static void PurchaseSuccess(string purchasedItem)
        {
            PlayFabLog("PurchaseSuccess", new Dictionary<string, object> {
                { "itemPurchased", purchasedItem },
            });
        }

        public static void PurchaseFailed(string failReason)
        {
            PlayFabLog("PurchaseFailed", new Dictionary<string, object> {
                { "failReason", failReason },
            });
        }

    }

    public static class Achievements
    {
        public static void Unlocked(string achievementName, string reward, int matchesPlayed)
        {
            PlayFabLog("AchievementUnlocked", new Dictionary<string, object>{
                { "achievementName", achievementName },
                { "reward", reward },
                { "matchesPlayed", matchesPlayed },
            });
        }
    }

    public static class AccountInfo
    {
        public static void Created()
        {
            PlayFabLog("AccountCreated");
        }

        /// <summary>
        /// Uses the same FreshInstall event name as AppEvents.FreshInstall but with different keys,
        /// so events with that name can carry either body. deviceType and operatingSystemFamily are
        /// enum values.
        /// </summary>
        public static void FreshInstall()
        {
            PlayFabLog("FreshInstall", new Dictionary<string, object> {
                { "deviceModel", SystemInfo.deviceModel },
                { "deviceName", SystemInfo.deviceName },
                { "deviceType", SystemInfo.deviceType },
                { "oS", SystemInfo.operatingSystem },
                { "oSFamily", SystemInfo.operatingSystemFamily }, });
        }

        public static void LevelGained(string level)
        {
            PlayFabLog("LevelGained", new Dictionary<string, object> {
                { "playerLevel", level },
            });
        }
    }

    public static class AppEvents
    {
        public static void FreshInstall(string device, string osVersion)
        {
            PlayFabLog("FreshInstall", new Dictionary<string, object>{
                { "Device", device },
                { "OS", osVersion },
            });
        }

        public static void GameLaunched(float timeSinceLastLaunch)
        {
            PlayFabLog("GameLaunched", new Dictionary<string, object>{
                { "TimeSinceLastLaunch", timeSinceLastLaunch },
            });
        }

        /// <summary>
        /// Called from the login handler in Awake with the saved InitialLoadTime.
        /// </summary>
        public static void LobbyLoadTime(float loadTime)
        {
            PlayFabLog("LobbyLoadTime", new Dictionary<string, object>{
                { "LoadTime", loadTime },
            });
        }

        public static void MatchLoadTime(float loadTime)
        {
            PlayFabLog("MatchLoadTime", new Dictionary<string, object>{
                { "LoadTime", loadTime },
            });
        }
    }

    public static class Ads
    {
        public enum Location
        {
            DeathToast,
            VictoryToast,
            MatchEnd
        }

        /// <summary>
        /// The Location enum value itself goes into the body, so renaming or reordering its members
        /// can change what gets recorded.
        /// </summary>
        public static void Viewed(Location location)
        {
            PlayFabLog("AdViewed", new Dictionary<string, object>{
                { "Location", location },
            });
        }

        public static void Failed(Location location)
        {
            PlayFabLog("AdFailed", new Dictionary<string, object>{
                { "Location", location },
            });
        }

        public static void Clicked(Location location)
        {
            PlayFabLog("AdClicked", new Dictionary<string, object> {
                { "Location", location },
            });
        }

        public static void Opened(Location location)
        {
            PlayFabLog("AdOpened", new Dictionary<string, object> {
                { "Location", location },
            });
        }

        public static void Closed(Location location)
        {
            PlayFabLog("AdClosed", new Dictionary<string, object> {
                { "Location", location },
            });
        }

    }

    /// <summary>
    /// The members are separate bits, All = 1 and PlayFab = 2, so they can be combined with bitwise
    /// or.
    /// </summary>
    [Flags]
    public enum Destination
    {
        All = 1 << 0,
        PlayFab = 1 << 1,
    }

    public static class Wallet
    {
        public enum Location
        {
            Store,
            EndOfMatch,
        }
    }
}
