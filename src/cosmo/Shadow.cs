/*
 * Each frame, moves every registered unit's shadow under its unit, using one offset for flying
 * units and another for ground units, and drops units that were destroyed or died.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{

	public class Shadow: MonoBehaviour 
	{
		public static Shadow Instance;
		
		public Vector3 shadowFlyOffset;
		public Vector3 shadowGroundOffset;
		
		List<Unit> Units;
		
		void Start()
		{
			Instance = this;
			// The list is created in Start, so units must be added after Start has run.
			Units = new List<Unit>(10);
		}
		void Update()
		{
			if (Units != null)
			{
				for (int i = 0; i < Units.Count; i++)
				{
					if (Units[i] == null)
					{
						Units.RemoveAt(i);
					}
					else if (Units[i].IsDead)
					{
						Units.RemoveAt(i);
					}
					else
					{
						if (Units[i].ObstacleKind == ObstacleType.UnitFly)
						{
							Units[i].UnitShadow.transform.position = Units[i].transform.position + shadowFlyOffset;
						}
						else
						{
							Units[i].UnitShadow.transform.position = Units[i].transform.position + shadowGroundOffset;
						}
						// Points the shadow down and turns it with the unit's z rotation.
						Units[i].UnitShadow.transform.localEulerAngles = new Vector3(270, 180, Units[i].transform.localEulerAngles.z);
					}
				}
			}
		}
		
		public void AddUnitToShadowControl(Unit unit)
		{
			Units.Add(unit);
		}
	}
}
