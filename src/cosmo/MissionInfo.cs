using System;

namespace melritec.unity.cosmo
{
	[Serializable]
	public class MissionInfo
	{
		// Scene to load; also the prefix of the mission's localisation keys and its state key.
		public string sceneName;
		public int requireStars;
		// Units available per UnitClassType.
		public int[] awailable = new int[6];
		// Open squad slots.
		public int unitsCount;
	}
}
