using UnityEngine;

namespace melritec.unity.cosmo
{
	public class OptionsWindows : BaseWindow
	{
		// Vibrates when the option allows; there is no device to shake here, so it is logged.
		public static void TryVibrate()
		{
			if (PlayerPrefs.GetInt("Vibration", 1) == 0)
				return;

			Log.message("Vibrate");
		}
	}
}
