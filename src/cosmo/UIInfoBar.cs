/*
 * Fills the in-mission top bar. Start turns on one difficulty star and shows the money, the
 * localized mission word with the 1-based mission number, and the current round. TurnNum can only
 * be set, and each set reads the localized round word again. Instance is set in Awake for other
 * callers.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class UIInfoBar : MonoBehaviour
	{
		public static UIInfoBar Instance;
		public UILabel CurrentMissionText;
		public UILabel CurrentMission;
		public UILabel TurnNumberText;
		public UILabel TurnNumber;
		public UILabel Money;
		public GameObject[] DiffucultStart;
		
		public int TurnNum {
			set {
				TurnNumberText.text = LocalizationManager.GetText("Round");
				TurnNumber.text = value.ToString();
			}
		}
		
		private void Awake()
		{
			Instance = this;
		}
		
		private void Start()
		{
			SpawnDifficultStar();
			RefreshMoney();
			string missionWord = LocalizationManager.GetText("mission");
			int curMissionId = MissionsInfo.CurMissionIndex + 1;
			// Only the first character is put in its upper-case form.
			CurrentMissionText.text = char.ToUpper(missionWord[0]) + missionWord.Substring(1);
			// The number is capped at 99; for example, mission index 120 would show 99.
			CurrentMission.text = (curMissionId < 99 ? curMissionId : 99).ToString();
			TurnNum = SceneManager.Instance.RoundId;
		}
		
		private void SpawnDifficultStar()
		{
			// The difficulty's integer value indexes DiffucultStart, so the array needs an entry
			// for each difficulty.
			DiffucultStart[(int)MissionsInfo.CurMissionDifficulty].gameObject.SetActive(true);
		}
		
		public void RefreshMoney()
		{
			Money.text = GameSettings.Instance.Money.ToString();
		}
	
	}
}
