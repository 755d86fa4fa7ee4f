using UnityEngine;

namespace melritec.unity.cosmo
{
	public class OptionsWindows : BaseWindow
	{
		// Vibrates when the option allows.
		public static void TryVibrate()
		{
			if (PlayerPrefs.GetInt("Vibration", 1) == 0)
				return;

			Handheld.Vibrate();
		}
	}
}
