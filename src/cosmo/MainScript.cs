/*
 * Start-up window for the scene. Awake starts logging, then creates the settings, prefab library,
 * achievement and versions singletons. Start stops any playing music and keeps the screen awake.
 * The close-window action becomes a pause click while moving input is enabled.
 */
using UnityEngine;


namespace melritec.unity.cosmo
{
	public class MainScript : BaseSceneWindow
	{
		public  GameObject settingsPrefab;
		public GameObject prefabsLibraryPrefab;
		public GameObject AchivePrefab;

	    protected override void Awake()
	    {
            base.Awake();

	        Utils.InitLog();

            Log.message("MainScript::Awake");

            Utils.createSingleton("GameSettingsGO", settingsPrefab);
            Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
            // Reads PrefabsLibrary.Instance, so it depends on the prefab library singleton being
            // created just before it.
            Utils.createSingleton("AchivePrefab", PrefabsLibrary.Instance.AchivePrefab);
            Utils.createSingleton("Versions", PrefabsLibrary.Instance.Versions);
	    }
		
		void Start() {
			if(Music.Instance != null) {
				Music.Instance.Stop();
			}
			// -1 is Unity's SleepTimeout.NeverSleep, so the device screen never dims during play.
			Screen.sleepTimeout = -1;
		}
		
		public override void CloseWndHandler() {
			if(InputManager.Instance.EnableMovingInput) {
				InputManager.Instance.OnPauseClick();
				
			}
		}
	}
}
