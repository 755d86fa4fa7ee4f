/*
 * Wires the attached button so a click marks missions one through thirteen as three-star and adds
 * money through GameSettings.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class UnlockAllMissions : MonoBehaviour {

	void Start () {
		UIButtonClick button = GetComponent<UIButtonClick>();
		button.OnMouseUpClick += delegate {
			Unlock ();	
		};
	}

	void Unlock(){
		for(int i = 1; i <= 13; i++){
			GameSettings.Instance.SetMissionState("mission" + i, MissionState.ThreeStar);
		}
		GameSettings.Instance.AddMoney(100000);
	}
}
}
