using UnityEngine;

namespace melritec.unity.cosmo
{
	public class ToolTipWindow : BaseWindow
	{
		public static ToolTipWindow Instance;

		void Awake()
		{
			Instance = this;
		}

		// Closes without side effects, for a window that takes over (the result screen).
		public void CloseWnd()
		{
			base.CloseWndHandler();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
