/*
 * Init stores the given unit and sets the background texture for its type from PrefabsLibrary.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class UnitsViewerUnit : MonoBehaviour
{
	public static float GUIscaleCoeff = 1.0f;
			
	public UITexture unitBG;
	public UITexture unitIcon;
	
	/// <summary>
	/// Not serialized, so it stays empty until Init assigns it.
	/// </summary>
	[System.NonSerialized]
	public Unit unit;
	
	//----------------------------------------
	
	public void Init(Unit pUnit, int index)
	{
		unit = pUnit;
		
		// set background
		unitBG.mainTexture = PrefabsLibrary.Instance.GetUnitBG(unit.unitType);
	}
}
}
