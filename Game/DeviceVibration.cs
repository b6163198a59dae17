/*
 * Turns a force value into a platform-specific vibration. On iOS it picks one of three haptic
 * impact strengths; on Android it vibrates for a fixed 1 ms with amplitude scaled to 0–255. Other
 * platforms do nothing.
 */
using ToolShed.Android.OS;
using UnityEngine;

public static class DeviceVibration
{
	private const long MilliSeconds = 1L;
	private const float MaxVibrationValue = 255f;

	public static void Vibrate(float force)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			TriggerHaptic(force);
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			TriggerAndroidVibration(force);
		}
	}

	private static void TriggerHaptic(float force)
	{
		iOSHapticFeedback.iOSFeedbackType feedbackType = iOSHapticFeedback.iOSFeedbackType.impactLight;
		// Force below 0.33 is light, below 0.66 medium, otherwise heavy; for example 0.5 gives
		// medium.
		if (force < 0.33f)
			feedbackType = iOSHapticFeedback.iOSFeedbackType.impactLight;
		else if (force < 0.66f)
			feedbackType = iOSHapticFeedback.iOSFeedbackType.impactMedium;
		else
			feedbackType = iOSHapticFeedback.iOSFeedbackType.impactHeavy;

		iOSHapticFeedback.Instance.Trigger(feedbackType);
	}

	private static void TriggerAndroidVibration(float force)
	{
		// Force is scaled to the 0–255 amplitude range, for example 0.4 × 255 = 102.
		Vibrator.Vibrate(MilliSeconds, Mathf.RoundToInt(force * MaxVibrationValue));
	}
}
