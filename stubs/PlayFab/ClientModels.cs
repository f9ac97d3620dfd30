// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels): the fields the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Holds three of PlayFab's many combined-info flags, so only user data, inventory and title
    /// data can be asked for.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams { public bool GetUserData, GetUserInventory, GetTitleData; }
    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, string> TitleData;
    }
    /// <summary>
    /// Carries no session ticket, unlike PlayFab's LoginResult; the in-process backend keeps the
    /// logged-in player itself.
    /// </summary>
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithIOSDeviceIDRequest { public string DeviceId, DeviceModel; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId, AndroidDevice; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
    public class UserDataRecord { public string Value; }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public enum CloudScriptRevisionOption { Live, Latest, Specific }
    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
    }
    public class ExecuteCloudScriptResult { public object FunctionResult; public ScriptExecutionError Error; }
    public class ScriptExecutionError { public string Message; }

    public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
    public class WriteEventResponse { public string EventId; }

    public class ValidateIOSReceiptRequest { public string CurrencyCode, ReceiptData; public int PurchasePrice; }
    public class ValidateIOSReceiptResult { }
    public class ValidateGooglePlayPurchaseRequest { public string CurrencyCode, ReceiptJson, Signature; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult { }

    public class ItemInstance { public string ItemId, ItemInstanceId, ItemClass; public Dictionary<string, string> CustomData; }
    public class PurchaseItemRequest { public string ItemId, VirtualCurrency; public int Price; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }
    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string DisplayName; public int Position, StatValue; }

    public class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken, ConfirmationMessage; public bool? SendPushNotificationConfirmation; }
    public class AndroidDevicePushNotificationRegistrationResult { }
    public class RegisterForIOSPushNotificationRequest { public string DeviceToken; }
    public class RegisterForIOSPushNotificationResult { }

    // Named by aliases in the game's files only.
    public class CatalogItem { }
    /// <summary>
    /// Empty here, whereas PlayFab's StoreItem carries an item id and its prices.
    /// </summary>
    public class StoreItem { }
}
