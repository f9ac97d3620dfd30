using UnityEngine;

/// <summary>
/// The id this device logs in with, kept in the prefs once read so it stays the same for the install.
/// </summary>
public static class DeviceIDManager
{
    public static string GetDeviceID()
    {
        if (!PlayerPrefs.HasKey("DeviceID"))
            PlayerPrefs.SetString("DeviceID", SystemInfo.deviceUniqueIdentifier);
        return PlayerPrefs.GetString("DeviceID");
    }
}
