/*
 * Registers this device's push token with PlayFab once both a Firebase messaging token and an
 * account login are known, whichever arrives first. The first Start checks Firebase dependencies
 * asynchronously and, if they are available, hooks the token and message events. It also hooks the
 * login event. The token handler and the login handler share pushToken and loggedIn, and each one
 * leads to the same registration call.
 */
using Firebase.Messaging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Extensions;
using PlayFab;
using PlayFab.ClientModels;
using CALDEZO;

public class Messaging : MonoBehaviour
{
    #region Variables
    private string pushToken;
    private bool loggedIn;
    /// <summary>
    /// Static, so it is shared by every instance; only the first instance to start subscribes to
    /// anything.
    /// </summary>
    private static bool registered;
    #endregion

    void Start()
    {
        if (registered) return;
        registered = true;
        // The handlers are attached inside the continuation, so no token can arrive before the
        // dependency check finishes with Available.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Debug.Log("{{{ Firebase }}} Dependency is Available, registering callbacks");
                FirebaseMessaging.TokenReceived += OnTokenReceived;
                FirebaseMessaging.MessageReceived += OnMessageReceived;
            }
            else
            {
                Debug.LogError(
                  "{{{ Firebase }}}} Could not resolve all dependencies: " + dependencyStatus);
            }
        });
        // This runs right away, whatever the Firebase check later returns.
        Account.LoggedIn += OnLoggedIn;
    }

    private void OnLoggedIn()
    {
        loggedIn = true;
        // If the login comes before the token, pushToken is still empty and this returns; the
        // later token then re-enters here with loggedIn true and is sent.
        if (string.IsNullOrEmpty(pushToken) || !loggedIn) return;
        Debug.Log("{{{ Firebase }}} Sneding Token to PlayFab");
        var request = new AndroidDevicePushNotificationRegistrationRequest
        {
            DeviceToken = pushToken,
            SendPushNotificationConfirmation = true,
            ConfirmationMessage = "Push notifications registered successfully"
        };

        // Success and failure are only logged; nothing is retried.
        PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request,
            r => { Debug.Log("{{{ Firebase }}} Push Notification for Android Registered Successfully"); },
            e => { Debug.Log("{{{ Firebase }}} Push Notification for Android Error: " + e.GetFormattedError()); });
    }

    IEnumerator WaitForToken()
    {
        yield break;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("{{{ Firebase }}}: Received Registration Token: " + token.Token);
        pushToken = token.Token;
        // Sent now only if the login came first; otherwise the login sends it.
        if (loggedIn) OnLoggedIn();
    }
    // OnMessageReceived is called when a message is received
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("{{{ Firebase }}} Received a new message from: " + e.Message.From);
    }
}
