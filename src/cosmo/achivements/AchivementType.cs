/*
 * Inspector data for one achievement. SetBonusValue adds its reward to the saved achivementBonus
 * total (5 + 2.5 = 7.5) and marks it open.
 */
using UnityEngine;

namespace melritec.unity.cosmo.achivements{
	public class AchivementType : MonoBehaviour {
		public int reachValue;
		public float achiveValue;
		public bool openAchiv;
		
		public string achivementName;
		public string googlePlayID;
		public Texture2D texture;
		void Start () {
		
		}
		
		public void SetBonusValue(float val)
		{
			float bonus = PlayerPrefs.GetFloat("achivementBonus");
			bonus += val;
			PlayerPrefs.SetFloat("achivementBonus",bonus);
			openAchiv = true;
		}
	}
}
