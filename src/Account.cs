/*
 * Logs the player into PlayFab with a device-bound identifier and broadcasts the outcome through
 * static events and fields that other code can read. LoginWithDeviceId builds one set of extra
 * info parameters and one success callback, then picks an iOS, Android or custom-ID login request
 * by platform. The other members are thin wrappers over single calls: a display-name update, a
 * server-side title data write, a Cloud Script call for A/B title data, and a Helpshift logout
 * when the application quits.
 */
using System;
using System.Collections.Generic;
using Helpshift;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using CatalogItem = PlayFab.ClientModels.CatalogItem;

public class Account : MonoBehaviour {
    /// <summary>
    /// Raised on each successful login, before the caller's own success callback runs.
    /// </summary>
    public static event Action LoggedIn;
    /// <summary>
    /// Carries the title data dictionary from the login payload and is raised last, after LoggedIn
    /// and the caller's callback.
    /// </summary>
    public static event Action<Dictionary<string, string>> TitleDataRecieved;

    /// <summary>
    /// Set to true on the first successful login; nothing here ever sets it back to false.
    /// </summary>
    public static bool isLoggedIn;
    public static string playerID;
    
    public static void LoginWithDeviceId(Action<LoginResult> success, Action<PlayFabError> failure)
    {
        // Asking for this info at login puts user data, inventory and title data into the result's
        // InfoResultPayload in the same round trip, which is where the success callback reads
        // TitleData from.
        var loginRequest = new GetPlayerCombinedInfoRequestParams
        {
            GetUserData = true,
            GetUserInventory = true,
            GetTitleData = true
        };

        Debug.Log("<color=yellow> Created callback</color>");
        // All three platform branches share this one callback, so the flag and ID are always
        // stored before any listener or the caller's callback sees the result.
        Action<LoginResult> onLoginSuccess = (data) =>
        {
            isLoggedIn = true;
            playerID = data.PlayFabId;
            LoggedIn?.Invoke();
            success?.Invoke(data);
            TitleDataRecieved?.Invoke(data.InfoResultPayload.TitleData);
            Debug.Log("<color=yellow> Login Callback called</color>");
        };

        

        // In the Unity editor, platform is an editor value rather than IPhonePlayer or Android, so
        // only the third branch applies there; on any other player platform no request is sent and
        // neither callback fires.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // CreateAccount = true makes the first login from a new device create an account
            // instead of failing.
            var requestIOS = new LoginWithIOSDeviceIDRequest
            {
                CreateAccount = true,
                DeviceId = DeviceIDManager.GetDeviceID(),
                DeviceModel = SystemInfo.deviceModel,
                InfoRequestParameters = loginRequest
            };
            PlayFabClientAPI.LoginWithIOSDeviceID(requestIOS, onLoginSuccess, failure);
        }
        
        else if (Application.platform == RuntimePlatform.Android)
        {
            // Android sends SystemInfo.deviceUniqueIdentifier, while iOS takes its ID from
            // DeviceIDManager, so the two platforms get their identifiers from different sources.
            var requestAndroid = new LoginWithAndroidDeviceIDRequest
            {
                CreateAccount = true,
                AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                AndroidDevice = SystemInfo.deviceModel,
                InfoRequestParameters = loginRequest
            };
            PlayFabClientAPI.LoginWithAndroidDeviceID(requestAndroid, onLoginSuccess, failure);
        }

        else if (Application.isEditor)
        {
            // Reuses the machine's deviceUniqueIdentifier as a custom ID, so each editor machine
            // keeps its own account.
            var editorRequest = new LoginWithCustomIDRequest
            {
                CustomId = SystemInfo.deviceUniqueIdentifier,
                CreateAccount = true,
                InfoRequestParameters = loginRequest
            };
            Debug.Log(
                "<color=yellow> In Editor</color>");
            PlayFabClientAPI.LoginWithCustomID(editorRequest,onLoginSuccess, failure);
        }
    }

    /// <summary>
    /// Unlike the other PlayFab helpers this is an instance method, and it hands both callbacks
    /// straight to PlayFab.
    /// </summary>
    public void UpdateUserDisplayName(string name, Action<UpdateUserTitleDisplayNameResult> success, Action<PlayFabError> failure)
    {
        var request = new UpdateUserTitleDisplayNameRequest {DisplayName = name};
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, success, failure);
    }

    public void OnApplicationQuit()
    {
        var sdk = HelpshiftSdk.getInstance();
        sdk.logout();
    }

    /// <summary>
    /// Goes through the Server API rather than the Client API; the result is only logged and never
    /// reported back to the caller.
    /// </summary>
    public static void SetTitleData(string key, string data)
    {
        var request = new PlayFab.ServerModels.SetTitleDataRequest
        {
            Key = key,
            Value = data
        };
        
        PlayFabServerAPI.SetTitleData(request, result =>
        {
            Debug.Log("Set titleData successful");
        }, error =>
        {
            Debug.Log("Got error setting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Runs the GetTitleDataAB Cloud Script pinned to revision 79, not the latest revision, and
    /// passes the key as TitleKey.
    /// </summary>
    public static void GetABTestingData(string key, Action<ExecuteCloudScriptResult> OnSuccess, Action<PlayFabError> OnFail)
    {
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
        {
            FunctionName = "GetTitleDataAB",
            FunctionParameter = new Dictionary<string, string>()
            {
                {"TitleKey", key}
            },
            GeneratePlayStreamEvent = true,
            RevisionSelection = CloudScriptRevisionOption.Specific,
            SpecificRevision = 79
        },OnSuccess,OnFail);
    }
}
