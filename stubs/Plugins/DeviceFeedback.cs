// Stand-ins for the device feedback plug-ins (iOS haptics, Android vibration): they log what the
// device would do and keep the last request.
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        impactLight,
        impactMedium,
        impactHeavy,
    }

    public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

    public iOSFeedbackType? LastTriggered { get; set; }

    public void Trigger(iOSFeedbackType type)
    {
        LastTriggered = type;
        Debug.Log("[Haptic] " + type);
    }
}

namespace ToolShed.Android.OS
{
    public static class Vibrator
    {
        public static long LastMilliseconds { get; set; }
        public static int LastAmplitude { get; set; }

        public static void Vibrate(long milliseconds, int amplitude)
        {
            LastMilliseconds = milliseconds;
            LastAmplitude = amplitude;
            Debug.Log(string.Format("[Vibrator] {0} ms at amplitude {1}", milliseconds, amplitude));
        }
    }
}
