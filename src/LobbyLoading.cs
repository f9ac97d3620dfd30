/*
 * On Awake, stores the current UTC time as text under LoadingTimeStamp through Prefs.
 */
using System;
using CALDEZO.IO;
using UnityEngine;

public class LobbyLoading : MonoBehaviour
{
    void Awake()
    {
        Prefs.SetString("LoadingTimeStamp", DateTime.UtcNow.ToString());
    }
}
