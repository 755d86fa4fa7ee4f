/*
 * Tracks one faction's units and buildings and places new ones on the map. AddUnit spawns a unit
 * from a prefab at the cell's world position, registers it for shadows and plays a spawn effect
 * unless isDead is set. It then hands the unit to SetupUnit, which adds it to the map and to the
 * list and applies stat bonuses. The alive counts scan the whole list on each call and skip
 * entries marked dead.
 */
using System.Collections.Generic;
using System;
using UnityEngine;



namespace melritec.unity.cosmo
{
	[Serializable]
	public class FactionManager : BaseFactionManager
	{
		public FactionManager()
		{
		}

		public FactionManager(Faction factionId)
		{
			FactionId = factionId;
		}

		private List<Unit> factionUnits = new List<Unit>();

		public List<Unit> Units
		{
			get { return factionUnits; }
		}

		private List<BaseBuilding> factionBuildings = new List<BaseBuilding>();

		public List<BaseBuilding> Buildings
		{
			get { return factionBuildings; }
		}

		public int AliveUnitsCount
		{
			get
			{
				int aliveUnits = 0;
				foreach (var unit in factionUnits)
					if (!unit.IsDead)
						aliveUnits++;
				return aliveUnits;
			}
		}

		public int AliveBuildingsCount
		{
			get
			{
				int aliveBuildings = 0;
				foreach (Building building in factionBuildings)
					if (!building.IsDead)
						aliveBuildings++;
				return aliveBuildings;
			}
		}

		public void SetupUnit(Unit unit, Point mapPosition)
		{
			MapManager.Instance.AddObject(unit, mapPosition);
			factionUnits.Add(unit);

			// Count is 1 right after the add only for the faction's first unit, so the player's
			// first placed unit becomes captain, and every direct child and grandchild of its
			// transform gets the colour blink.
			if (FactionId == Faction.Player && factionUnits.Count == 1)
			{
				unit.isCaptain = true;
				InputManager.unitCaptan = unit;
				for(var i = 0; i < unit.transform.childCount;i++)
				{
					Transform unitRoot = unit.transform.GetChild(i);
					SetupColorBlink(unitRoot);
					for(var ii = 0; ii< unitRoot.childCount;ii++)
					{
						SetupColorBlink(unitRoot.GetChild(ii).transform);
					}
		}
			}
			
			// Runs for any unit flagged as captain, including one already flagged on its prefab,
			// not only the one set above.
			if (unit.isCaptain)
			{
				unit.AddParamBonuses(
					PrefabsLibrary.Instance.
						GetCapitanAndBaseBonuses(unit));
			}
			
			if (FactionId == Faction.AI)
				unit.AddPercentParamBonuses(
					PrefabsLibrary.Instance.
						GetDifficultyAIPercentBonus(MissionsInfo.CurMissionDifficulty));
			
			// Bonuses are applied once, after the captain bonuses and the AI difficulty bonuses
			// have been added.
			unit.ApplyBonuses(true);
		}

		public void SetupBuilding(Building building, Point mapPosition)
		{
			MapManager.Instance.AddObject(building, mapPosition);
			factionBuildings.Add(building);
		 }

		public Unit AddUnit(Point mapPosition, GameObject prefab, bool isDead = false)
		{
			var isAircraft = prefab.GetComponent<Unit>().MoveType == UnitMoveType.Fly;
			GameObject newUnit = UnityEngine.Object.Instantiate(prefab, MapManager.Instance.GetPositionByCellIndex(mapPosition, isAircraft), 
			                                        Quaternion.identity) as GameObject;

			var unit = newUnit.GetComponent<Unit>();
			//Добавляем юнита в список для правльной интеграции шэдов в рантайме
			Shadow.Instance.AddUnitToShadowControl(unit);
			if (!isDead) //Respawn Effect where Revive unit
			{
				//Emmiter
				GameObject respawnEffect = UnityEngine.Object.Instantiate(
					UnitSpawnAnim, 
					newUnit.transform.position,
					UnitSpawnAnim.transform.rotation) as GameObject;

				// Playback speed is the reciprocal of AnimationSpeed, so a value of 2 plays the
				// pickup clip at half speed.
				respawnEffect.animation["pickup_001"].speed = 1/AnimationSpeed;
				respawnEffect.transform.localScale *= 1.3f;
				var ps = respawnEffect.GetComponent<ParticleSystem>();
				// The effect is destroyed once emission has ended and the last particle's lifetime
				// has run out.
				UnityEngine.Object.Destroy(respawnEffect, ps.duration + ps.startLifetime);

				//Unit show effect
				unit.RespawnEffect();
			}

			SetupUnit(unit, mapPosition);
			return unit;
		}

		public Unit AddUnit(int x, int y, GameObject prefab)
		{
			return AddUnit(new Point(x, y), prefab, false);
		}

		public List<Unit> MustSurviveUnits
		{
			get
			{
				// Builds a new filtered list on each access.
				return factionUnits.FindAll(unit => unit.IsMustSurvive);
			}
		}
	}
}
