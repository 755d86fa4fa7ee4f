using UnityEngine;

namespace melritec.unity.cosmo
{
	// The parts of one mission button on the SelectMission map. star, missionClose and
	// activeIcon may be left empty.
	public class MissionBlock : MonoBehaviour
	{
		public UILabel number;
		public UIWidget x;
		public UIWidget star;
		public UIButtonClick passiveIcon;
		public Transform Path;
		public Transform mission;
		public Transform black;
		public Transform missionClose;
		public Transform activeIcon;
	}
}
