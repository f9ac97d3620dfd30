// Stand-in for the Adjust SDK and its purchase verification add-on (com.adjust.sdk, com.adjust.sdk.purchase): once
// started, tracked events are recorded and confirmed to the config's success delegate on a later frame; events tracked
// before start are dropped; there is no verification server, so a purchase verification answers with no details.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose }

    public class AdjustConfig
    {
        internal Action<AdjustEventSuccess> eventSuccess;
        public AdjustConfig(string appToken, AdjustEnvironment environment) { }
        public void setLogLevel(AdjustLogLevel logLevel) { }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate, string sceneName = "Adjust") => eventSuccess = eventSuccessDelegate;
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal string callbackId;
        public readonly List<string> partnerList = new();
        public AdjustEvent(string eventToken) => this.eventToken = eventToken;
        public void setCallbackId(string callbackId) => this.callbackId = callbackId;
        public void addPartnerParameter(string key, string value) { partnerList.Add(key); partnerList.Add(value); }
        // Revenue and transaction go to Adjust's servers only; nothing here reads them back.
        public void setRevenue(double amount, string currency) { }
        public void setTransactionId(string transactionId) { }
    }

    public class AdjustEventSuccess { public string CallbackId; }

    public class Adjust : MonoBehaviour
    {
        static AdjustConfig config;
        public static readonly List<AdjustEvent> Tracked = new();
        static Adjust() => EngineDriver.OnReset += () => { config = null; Tracked.Clear(); };

        public static void start(AdjustConfig adjustConfig) => config = adjustConfig;

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (config == null) { Debug.Log("Adjust: not started, event " + adjustEvent.eventToken + " dropped"); return; }
            Tracked.Add(adjustEvent);
            var c = config;
            EngineDriver.Later(() => c.eventSuccess?.Invoke(new AdjustEventSuccess { CallbackId = adjustEvent.callbackId }));
        }
    }
}

namespace com.adjust.sdk.purchase
{
    // The code's delegate reads nothing from it.
    public class ADJPVerificationInfo { }

    public class AdjustPurchase : MonoBehaviour
    {
        public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> callback, string sceneName = "AdjustPurchase") => NotVerified(callback);
        public static void VerifyPurchaseiOS(string receipt, string transactionId, string productId, Action<ADJPVerificationInfo> callback, string sceneName = "AdjustPurchase") => NotVerified(callback);

        static void NotVerified(Action<ADJPVerificationInfo> callback) => EngineDriver.Later(() => callback?.Invoke(new ADJPVerificationInfo()));
    }
}
