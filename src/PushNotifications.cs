/*
 * Registers this device's push token with the PlayFab client API, with one method for Android and
 * one for iOS. Each method wraps the token in the platform's request type. The success callback
 * logs the platform. The error callback logs the error code, its details and the HTTP status.
 * Awake hooks an empty handler onto Account.LoggedIn, and notificationsEnabled only lets the
 * registration log message print once.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
 
public class PushNotifications : MonoBehaviour {
 
    bool isIOS = false;
    bool tokenSent = false;
    bool notificationsEnabled = false;
     
    void Awake()
    {
        Account.LoggedIn += () =>
        {
        };
    }
 
    void VerifyNotificationsEnabled()
    {
        // The flag is set on the first call and never cleared, so later calls on the same
        // component log nothing.
        if (!notificationsEnabled)
        {
            Debug.Log("[[ Registering for remote notifications ]]");
            notificationsEnabled = true;
        }
    }
     
    void RegisterForPlayFabAndroidPush(string token)
    {
        AndroidDevicePushNotificationRegistrationRequest request = new AndroidDevicePushNotificationRegistrationRequest
        {
            DeviceToken = token
        };
 
        // Both callbacks only write to the log; a failed registration is not retried, and no state
        // in this class records the outcome.
        PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
            result => {
                Debug.Log("[[ Platform: Android | Success: Push Registration Successful ]]");
            },
            error => {
                Debug.Log("[[\n Error: " + error.Error +
                    " Error Details: " +  error.ErrorDetails +
                    " Http Code: " + error.HttpCode + "\n]]");
            }
        );
    }
 
    void RegisterForPlayFabIOSPush(string token)
    {
        Debug.Log("[[ Registering Push Notifications with PlayFab ]]");
        // Same flow as the Android method, but it uses the iOS request type and logs before
        // sending as well as after.
        var request = new RegisterForIOSPushNotificationRequest { DeviceToken = token };
        PlayFabClientAPI.RegisterForIOSPushNotification(request,
            result => Debug.Log("[[ Platform: IOS | Success: Push Registration Successful ]]"),
            error => Debug.Log("[[\n Error: " + error.Error +
                " Error Details: " +  error.ErrorDetails +
                " Http Code: " + error.HttpCode + "\n]]")
        );
    }
 
    void HandleLocalIOSNotification()
    {
 
    }
}
