// Stand-in for the PaperPlaneTools rate-this-app box: counts sessions and custom events in PlayerPrefs, checks the
// conditions given to Init when asked to show its dialog (never answered: there is no one to tap it).
using System;
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBoxConditions
    {
        public bool RequireInternetConnection;
        public int MinSessionCount, MinCustomEventsCount, DelayAfterInstallInSeconds, DelayAfterLaunchInSeconds, PostponeCooldownInSeconds;
    }

    public class RateBoxSettings { public bool UseIOSReview; }

    public class RateBox
    {
        const string Sessions = "RateBox.Sessions", CustomEvents = "RateBox.CustomEvents", InstallTime = "RateBox.InstallTime";
        static RateBox instance;
        static RateBox() => EngineDriver.OnReset += () => instance = null;
        public static RateBox Instance => instance ??= new RateBox();

        public RateBoxSettings Settings { get; private set; } = new();
        public bool DebugMode;
        RateBoxConditions conditions = new();
        string rateUrl;
        float? launched;

        // The first Init of a run counts a session and marks the launch (and the install, the first time ever).
        public void Init(string rateUrl, RateBoxConditions conditions = null, object textSettings = null, RateBoxSettings settings = null)
        {
            this.rateUrl = rateUrl;
            this.conditions = conditions ?? new RateBoxConditions();
            Settings = settings ?? new RateBoxSettings();
            if (launched != null) return;
            launched = Time.realtimeSinceStartup;
            PlayerPrefs.SetInt(Sessions, PlayerPrefs.GetInt(Sessions) + 1);
            if (!PlayerPrefs.HasKey(InstallTime)) PlayerPrefs.SetString(InstallTime, DateTime.UtcNow.Ticks.ToString());
        }

        public bool CheckConditionsAreMet()
        {
            var c = conditions;
            var installed = PlayerPrefs.HasKey(InstallTime) ? new DateTime(long.Parse(PlayerPrefs.GetString(InstallTime))) : DateTime.UtcNow;
            bool met = launched != null
                && PlayerPrefs.GetInt(Sessions) >= c.MinSessionCount
                && PlayerPrefs.GetInt(CustomEvents) >= c.MinCustomEventsCount
                && (DateTime.UtcNow - installed).TotalSeconds >= c.DelayAfterInstallInSeconds
                && Time.realtimeSinceStartup - launched >= c.DelayAfterLaunchInSeconds
                && (!c.RequireInternetConnection || Application.internetReachability != NetworkReachability.NotReachable);
            if (DebugMode) Debug.Log("RateBox: conditions " + (met ? "met" : "not met") + " for " + rateUrl);
            return met;
        }

        /// <summary>
        /// Evaluates the conditions (logging them in DebugMode) and drops the answer; the library's
        /// Show opens its rating dialog when they are met.
        /// </summary>
        public void Show(string title, string message, string rateButtonTitle, string postponeButtonTitle, string rejectButtonTitle) => CheckConditionsAreMet();

        public void IncrementCustomCounter(int increment = 1) => PlayerPrefs.SetInt(CustomEvents, PlayerPrefs.GetInt(CustomEvents) + increment);

        public void ClearStatistics()
        {
            PlayerPrefs.DeleteKey(Sessions);
            PlayerPrefs.DeleteKey(CustomEvents);
            PlayerPrefs.DeleteKey(InstallTime);
        }
    }
}
