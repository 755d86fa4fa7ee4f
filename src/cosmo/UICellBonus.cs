/*
 * A component that holds a bonus cell's bonus type and its name, cost and background widgets.
 */
using UnityEngine;


namespace melritec.unity.cosmo
{
	public class UICellBonus : MonoBehaviour {
		
		public BonusInfoParam BonusType;
		
		public UILabel Name;
		public UILabel Cost;
		public UISprite CostBG;

	}
}
