/*
 * Holds a bonus type, a special-cost flag and one shared static multiplier.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	[System.Serializable]
	public class BonusParam
	{
		public BonusInfoParam BonusType;
		public bool isSpecialCost;
		public static int Multiply = 2;
	}
}
