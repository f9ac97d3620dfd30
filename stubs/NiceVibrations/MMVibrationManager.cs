// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations): there is no device to vibrate; haptics are recorded in order.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Failure = 3, LightImpact = 4 }

    public static class MMVibrationManager
    {
        public static readonly List<HapticTypes> Played = new();
        static MMVibrationManager() => EngineDriver.OnReset += Played.Clear;

        public static void iOSInitializeHaptics() { }
        public static void iOSReleaseHaptics() { }
        public static void Haptic(HapticTypes type) => Played.Add(type);
    }
}
