// Stand-in for the vibration plug-in (MoreMountains.NiceVibrations): records each haptic and writes it to the log.
using System.Collections.Generic;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        LightImpact,
        MediumImpact,
        HeavyImpact
    }

    public static class MMVibrationManager
    {
        /// Host side: every haptic played, oldest first.
        public static readonly List<HapticTypes> Felt = new List<HapticTypes>();

        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
        {
            Felt.Add(type);
            UnityEngine.Debug.Log("[haptic] " + type);
        }
    }
}
