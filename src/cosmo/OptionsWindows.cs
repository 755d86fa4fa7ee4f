using UnityEngine;

namespace melritec.unity.cosmo
{
	public class OptionsWindows : BaseWindow
	{
		public const string VibrationKey = "Vibration";

		// Vibrations asked for while the option was on; there is no device to shake here.
		public static int VibrateCount { get; private set; }

		public static void TryVibrate()
		{
			if (PlayerPrefs.GetInt(VibrationKey, 1) == 0)
				return;

			VibrateCount++;
			Log.message("Vibrate");
		}
	}
}
