/*
 * Registers Instance and creates the WindowsManager singleton in Awake. In Start it hands the
 * end-turn, pause, undo and maximize buttons and the GUI camera to InputManager, so
 * InputManager.Instance must exist by then.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class UIMenuButtons : MonoBehaviour
	{
		public static UIMenuButtons Instance;
		public UIButtonClick EndTurnButton;
		public UIButtonClick PauseButton;
		public UIButtonClick Undo;
		public UIButtonClick Maximize;
		public GameObject GUICamera;
		public GameObject WindowsManagerPrefab;
		
		private void Awake()
		{
			Instance = this;
			Utils.createSingleton("WindowsManager", WindowsManagerPrefab);
		}
		
		private void Start()
		{
			InputManager.Instance.bEnd = EndTurnButton;
			InputManager.Instance.bPause = PauseButton;
			InputManager.Instance.Undo = Undo;
			InputManager.Instance.Maximize = Maximize;
			InputManager.Instance.camera_ = GUICamera;
		}
		
		public void SetUndoAndMaximizePosition(int unitCount) {
			// With fewer than five units, Undo goes to x 58; with five or more it goes to x 225.
			// Its y and z are kept.
			if (unitCount < 5) {
				Undo.gameObject.transform.localPosition = new Vector3(58, Undo.gameObject.transform.localPosition.y,
					Undo.gameObject.transform.localPosition.z);
			} else {
				Undo.gameObject.transform.localPosition = new Vector3(225, Undo.gameObject.transform.localPosition.y,
					Undo.gameObject.transform.localPosition.z);
			}
		}
	}
}
