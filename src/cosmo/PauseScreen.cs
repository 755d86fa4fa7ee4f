using UnityEngine;

namespace melritec.unity.cosmo
{
	// The battle's pause window. Closing it (resume, Escape) gives the map input back; exit
	// leaves for the mission map.
	public class PauseScreen : BaseWindow
	{
		public static PauseScreen Instance;

		public UIButtonClick resume;
		public UIButtonClick exit;

		void Awake()
		{
			Instance = this;
		}

		protected override void Start()
		{
			base.Start();
			if (InputManager.Instance != null)
				InputManager.Instance.EnableMovingInput = false;

			if (resume != null)
				resume.AddCallback(CloseWndHandler);
			if (exit != null)
				exit.AddCallback(OnExitClick);
		}

		public override void CloseWndHandler()
		{
			if (InputManager.Instance != null)
				InputManager.Instance.EnableMovingInput = true;
			UIButtonClick.GUIClicked = false;

			base.CloseWndHandler();
		}

		// Closes without touching the input, for a window that takes over (the result screen).
		public void CloseWnd()
		{
			base.CloseWndHandler();
		}

		void OnExitClick()
		{
			CloseWnd();
			Application.LoadLevel("SelectMission");
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
