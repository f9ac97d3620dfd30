/*
 * Inspector buttons that fill in test data: one writes a first-login flag, a comma-separated
 * inventory and an experience value to local prefs; the other pushes experience, a first-login
 * timestamp and a nickname as user data for the PlayFab id entered in the inspector.
 */
using PlayFab;
using CALDEZO;
using UnityEngine;
using PlayFab.ServerModels;
using CALDEZO.IO;
using Sirenix.OdinInspector;

public class DummyDataTester : MonoBehaviour
{
    [SerializeField]
    string playfabID;

    [Button]
    void WriteDummyDataToPrefs()
    {
        Prefs.SetBool("CompletedFirstLogin", true);
        Prefs.SetString("Inventory", "03454_sharkskin01_mecha_tier01,03454_sharkskin02_scarred_tier01,03454_sharkskin03_hammer_tier01");
        Prefs.SetInt("Experience", 77);
    }

    [Button]
    void WriteDummyDataToPlayFab()
    {
        var dict = new System.Collections.Generic.Dictionary<string, string>()
        {
            {"Experience", "77"},
            {"FirstLoginTimeStamp", "12/19/2018 00:53:02"},
            {"Nickname", "Tester"}
        };

        var updateDataRequest = new UpdateUserDataRequest()
        {
            PlayFabId = playfabID,
            Data = dict
        };

        // The server API call is asynchronous; its outcome is only logged.
        PlayFabServerAPI.UpdateUserData(updateDataRequest, result =>
        {
            Debug.Log("SAVED DUMMY DATA TO PLAYFAB!!!");
        }, error =>
        {
            Debug.LogWarning("Playfab Error = " + error.GetFormattedError());
        });
    }
}
