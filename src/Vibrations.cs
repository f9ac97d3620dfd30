using MoreMountains.NiceVibrations;

/// <summary>
/// Haptic feedback, played only while the player allows vibrations (Settings).
/// </summary>
public static class Vibrations
{
    public static bool canVibrate = true;

    public static void LightVibration()
    {
        if (canVibrate) MMVibrationManager.Haptic(HapticTypes.LightImpact);
    }

    public static void FailureVibration()
    {
        if (canVibrate) MMVibrationManager.Haptic(HapticTypes.Failure);
    }
}
