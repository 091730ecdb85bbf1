// Stand-in for the NiceVibrations library: this machine has no vibration device, so calls do nothing.
namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() { }
        public static void Vibrate() { }
    }
}
