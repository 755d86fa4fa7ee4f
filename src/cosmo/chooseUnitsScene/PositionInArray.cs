/*
 * Stores the model's slot index in UnitObjList for tap and drag lookups.
 */
using UnityEngine;

namespace melritec.unity.cosmo.chooseUnitsScene
{
	public class PositionInArray : MonoBehaviour
	{
		public int arrayPosition;	
	}
}
