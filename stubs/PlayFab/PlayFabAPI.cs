// Stand-in for the PlayFab client and server APIs: each call runs on the in-process PlayFabBackend and
// answers its success or error callback on a later frame.
using System;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using static PlayFab.PlayFabBackend;
using Server = PlayFab.ServerModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest r, Action<LoginResult> ok, Action<PlayFabError> fail) =>
            Answer(() => Login("custom", r.CustomId, r.CreateAccount, r.InfoRequestParameters), ok, fail);
        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest r, Action<LoginResult> ok, Action<PlayFabError> fail) =>
            Answer(() => Login("ios", r.DeviceId, r.CreateAccount, r.InfoRequestParameters), ok, fail);
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest r, Action<LoginResult> ok, Action<PlayFabError> fail) =>
            Answer(() => Login("android", r.AndroidDeviceId, r.CreateAccount, r.InfoRequestParameters), ok, fail);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> fail) => Answer(() =>
        {
            var p = Me;
            if (r.DisplayName == null || r.DisplayName.Length < 3 || r.DisplayName.Length > 25) throw Refuse(PlayFabErrorCode.InvalidParams, "Display names have 3 to 25 characters");
            if (Players.Values.Any(o => o != p && o.DisplayName == r.DisplayName)) throw Refuse(PlayFabErrorCode.NameNotAvailable, "Name not available");
            p.DisplayName = r.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = r.DisplayName };
        }, ok, fail);

        public static void UpdateUserData(UpdateUserDataRequest r, Action<UpdateUserDataResult> ok, Action<PlayFabError> fail) =>
            Answer(() => { SetData(Me.Data, r.Data); return new UpdateUserDataResult(); }, ok, fail);

        public static void GetTitleData(GetTitleDataRequest r, Action<GetTitleDataResult> ok, Action<PlayFabError> fail) => Answer(() =>
        {
            _ = Me;
            return new GetTitleDataResult { Data = TitleData.Where(kv => r.Keys == null || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value) };
        }, ok, fail);

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest r, Action<ExecuteCloudScriptResult> ok, Action<PlayFabError> fail) =>
            Answer(() => CloudScript(r), ok, fail);

        public static void WritePlayerEvent(WriteClientPlayerEventRequest r, Action<WriteEventResponse> ok, Action<PlayFabError> fail) => Answer(() =>
        {
            var p = Me;
            if (string.IsNullOrEmpty(r.EventName)) throw Refuse(PlayFabErrorCode.InvalidParams, "EventName is required");
            Events.Add(new PlayerEvent(p.PlayFabId, r.EventName, r.Body));
            return new WriteEventResponse { EventId = Guid.NewGuid().ToString("N") };
        }, ok, fail);

        /// <summary>
        /// The receipt is parsed in process and never sent to Google Play, unlike PlayFab, which
        /// checks it with the store; here it passes only while AllowReceiptValidation is set.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest r, Action<ValidateGooglePlayPurchaseResult> ok, Action<PlayFabError> fail) =>
            Answer(() => Validate<ValidateGooglePlayPurchaseResult>(() => JsonDocument.Parse(r.ReceiptJson).RootElement, "productId", "orderId"), ok, fail);
        /// <summary>
        /// ReceiptData is read as base64-encoded JSON here and never sent to Apple for
        /// verification, as PlayFab does.
        /// </summary>
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest r, Action<ValidateIOSReceiptResult> ok, Action<PlayFabError> fail) =>
            Answer(() => Validate<ValidateIOSReceiptResult>(() => JsonDocument.Parse(Convert.FromBase64String(r.ReceiptData)).RootElement, "product_id", "transaction_id"), ok, fail);

        public static void PurchaseItem(PurchaseItemRequest r, Action<PurchaseItemResult> ok, Action<PlayFabError> fail) => Answer(() => Purchase(r), ok, fail);

        public static void GetUserInventory(GetUserInventoryRequest r, Action<GetUserInventoryResult> ok, Action<PlayFabError> fail) =>
            Answer(() => new GetUserInventoryResult { Inventory = Wire(Me.Inventory), VirtualCurrency = new(Me.VirtualCurrency) }, ok, fail);

        public static void GetLeaderboard(GetLeaderboardRequest r, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail) => Answer(() => Leaderboard(r), ok, fail);

        /// <summary>
        /// ConfirmationMessage and SendPushNotificationConfirmation are ignored, so no confirmation
        /// push is sent even when one is asked for, as PlayFab would send.
        /// </summary>
        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest r, Action<AndroidDevicePushNotificationRegistrationResult> ok, Action<PlayFabError> fail) =>
            Answer(() => RegisterPush<AndroidDevicePushNotificationRegistrationResult>(r.DeviceToken), ok, fail);
        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest r, Action<RegisterForIOSPushNotificationResult> ok, Action<PlayFabError> fail) =>
            Answer(() => RegisterPush<RegisterForIOSPushNotificationResult>(r.DeviceToken), ok, fail);

        static T RegisterPush<T>(string token) where T : new()
        {
            Me.PushToken = token ?? throw Refuse(PlayFabErrorCode.InvalidParams, "DeviceToken is required");
            return new T();
        }
    }

    /// <summary>
    /// These calls need no developer secret key, unlike PlayFab's server API, and they run whether
    /// or not a player is logged in.
    /// </summary>
    public static class PlayFabServerAPI
    {
        public static void SetTitleData(Server.SetTitleDataRequest r, Action<Server.SetTitleDataResult> ok, Action<PlayFabError> fail) => Answer(() =>
        {
            if (r.Key == null) throw Refuse(PlayFabErrorCode.InvalidParams, "Key is required");
            if (r.Value == null) TitleData.Remove(r.Key); else TitleData[r.Key] = r.Value;
            return new Server.SetTitleDataResult();
        }, ok, fail);

        public static void UpdateUserData(Server.UpdateUserDataRequest r, Action<Server.UpdateUserDataResult> ok, Action<PlayFabError> fail) =>
            Answer(() => { SetData(Find(r.PlayFabId).Data, r.Data); return new Server.UpdateUserDataResult(); }, ok, fail);

        public static void GetCatalogItems(Server.GetCatalogItemsRequest r, Action<Server.GetCatalogItemsResult> ok, Action<PlayFabError> fail) =>
            Answer(() => new Server.GetCatalogItemsResult { Catalog = Wire(Catalog.Values.ToList()) }, ok, fail);
    }
}
