/*
 * Map building that takes its occupied cells from tile objects, shows a health bar and pop-up
 * text, and handles death. OnDeath removes it from the map and its faction, runs RiseOnDeath and
 * turns off a radio station's respawns. Then an energy station drops its shield, a hostage
 * building frees locked or shielded own units, and other buildings are destroyed at once.
 * MoveCamera locks camera and input, and waitAnimationTime unlocks them before destroying the
 * building. OnDeath(bool) is a shorter path with no camera moves, hostage handling or effects.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace melritec.unity.cosmo
{
using achivements;
	
    public class Building : BaseBuilding
    {
        /// <summary>
        /// Each entry needs a Tile component. Start copies each MapPosition into occupiedPoints at
        /// the same index; a null entry is logged and leaves a default Point there.
        /// </summary>
        public GameObject[] occupiedTiles = null;
		
		public List<RespawnPoint> respownPoints = new List<RespawnPoint>();

        public Building() {}

        public override void Start()
        {
            base.Start();

            // The building achievement counts only buildings that are not energy stations, radio
            // stations or hostages.
            onDeath += () =>
                {
                    // Building
                    if (Achivement.Instance != null && GetComponent<EnergyStation>() == null)
                    {
						if(!radiostation && !isHostage) {
                        Achivement.Instance.building = 1;
                    }
					}
                };

            // Filling occupied points array
            // assert is not null
            occupiedPoints = new Point[occupiedTiles.Length];
            for (int i = 0; i < occupiedTiles.Length; i++)
            {
                GameObject occTile = occupiedTiles[i];
                if (occTile == null)
                    Log.error("Building: {0} has some 'occupied tiles' with nulls", gameObject);
                else
                    occupiedPoints[i] = occTile.GetComponent<Tile>().MapPosition;
            }
			
        }


        /// <summary>
        /// Runs only when SceneManager exists. The Y offset is extents.y − center.y of Model's
        /// renderer bounds, falling back to Model_; for example, extents 2 and center 0.5 give 1.5.
        /// The Z offset is half of extents.z.
        /// </summary>
        protected override void InitHealthBar()
        {
            if (SceneManager.Instance != null)
            {
                healthBar = Instantiate(PrefabsLibrary.Instance.healthBarPrefab) as GameObject;
                healthController = healthBar.GetComponent<HealthBarController>();

                healthBar.transform.rotation = Camera.main.transform.rotation;

                healthYOffset = 0f;
                healthZOffset = 0f;

                if (Model != null)
                {
                    healthYOffset = Model.renderer.bounds.extents.y - Model.renderer.bounds.center.y;
                    healthZOffset = Model.renderer.bounds.extents.z / 2.0f;
                }
                else
                {
                    healthYOffset = Model_.renderer.bounds.extents.y - Model_.renderer.bounds.center.y;
                    healthZOffset = Model_.renderer.bounds.extents.z / 2.0f;
                }
                ShowHealthBar(true);
            }
        }

        /// <summary>
        /// The text appears 4 units above the building, turned to match the camera, with the colour
        /// set on the prefab's first child label.
        /// </summary>
        public override void ShowPopUpText(string text, Color color)
        {
            Vector3 dst = transform.position;
            dst.y += 4.0f;

            GameObject Obj = Instantiate(PrefabsLibrary.Instance.HitAnimationPrefab, dst, Camera.main.transform.rotation) as GameObject;
            Obj.transform.GetChild(0).GetComponent<UILabel>().color = color;
            Obj.GetComponent<HitAnimationText>().SetObject(dst, text);
        }
		
        protected void Radiostation()
        {
            // Only radio stations change state here: each respawn point is set to Never.
            if (radiostation && respownPoints.Count > 0)
            // Respawn радиостанции
            for (int i = 0; i < respownPoints.Count; i++)
            {
                respownPoints[i].spawnCondition = SpawnCondition.Never;
            }

        }
		
		public void ReleaseHostage(BaseUnit unit)
		{
			if (achivements.Achivement.Instance != null) 
			{
                achivements.Achivement.Instance.hostageMake = 1;
            }
			
			// The freed unit's own UI cell, at its index in the faction's list.
			UIController.Instance.UnitIsLocked(
			UIController.Instance.GetCellView(SceneManager.Instance.factions[(int)unit.factionId].Units.IndexOf(unit as Unit)),
			unit);
		}

        /// <summary>
        /// Keeps the camera's height and shifts the target back along z by height / 1.7; a camera
        /// at y 17 ends 10 units behind the point. The move is a linear 1 s iTween.
        /// </summary>
        private void MoveCamera(Vector3 pos)
        {
            BaseCameraManager.isMoving = true;
            InputManager.Instance.EnableMovingInput = false;

            pos.y = Camera.main.transform.position.y;
			pos.z -= Camera.main.transform.position.y / 1.7f;

            iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                "position", pos,
                "time", 1,
                "easetype", iTween.EaseType.linear));
        }

        /// <summary>
        /// Returns the camera to the building itself, waits 1 s, unlocks camera and input, then
        /// destroys the building.
        /// </summary>
        private IEnumerator waitAnimationTime(float time) //function hook for delay between showing camera to effect, and camera comeback
        {
            yield return new WaitForSeconds(time);

            MoveCamera(transform.position);

            yield return new WaitForSeconds(1f);
            //camera free
            BaseCameraManager.isMoving = false;
            InputManager.Instance.EnableMovingInput = true;

            Destroy(gameObject);
        }

        public override void OnDeath()
        {
			
            base.OnDeath();
            // Health is forced to 0 whatever the base handler left.
            curHealth = 0;
            MapManager.Instance.RemoveObject(this);

            SceneManager.Instance.factions[(int)factionId].Buildings.Remove(this);

            // Spawn
            RiseOnDeath();

            Radiostation();
			
// --------------------- Energy station with shield ---------------------------
			
			if (GetComponent<EnergyStation>() != null)
			{
			    GetComponent<EnergyStation>().ShieldOff();

				// A hostage energy station gets no camera move here; the hostage branch below
				// handles it.
				if(!isHostage) {
				MoveCamera(GetComponent<EnergyStation>().shield[0].transform.position);
				StartCoroutine(waitAnimationTime(2f));
				// The model is hidden while the object stays alive until waitAnimationTime
				// destroys it.
				GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
			}
			}
			
// -------------------------------------------------------------------
			if (field != null) //destroy field, attached to the building
				Destroy(field);	

// --------------------- Hostage ---------------------------
			
			if (isHostage) {
				// Every locked or shielded Self unit is freed, each with its own camera
				// move; with none to free, the building is destroyed right away.
				Unit unitToRelease = SceneManager.Instance.factions[(int)Faction.Self].Units[0];
				bool released = false;
				//hasHostage будет стоять в том случае, если на момент убийства hostage'a на сцене все еще есть юниты, 
				//подлежащие освобождению
				if(SceneManager.Instance.hasHostage) {
					for(int i = 0; i < SceneManager.Instance.factions[(int)Faction.Self].Units.Count; i++) {
						unitToRelease = SceneManager.Instance.factions[(int)Faction.Self].Units[i];
						if(unitToRelease.LockUnit || unitToRelease.forceField) {
							unitToRelease.LockUnit = false;
							unitToRelease.forceField = false;
							SceneManager.Instance.lockUnit = 0; //на всякий случай в одом из карт защищенных юнитов больше 5, поэтому ставим 0!!!
							// The stored index goes too, so a restored battle does not lock the freed unit again.
							PlayerPrefs.DeleteKey("lockUnit");
							// Each freed unit starts its own camera move and delayed destroy of
							// this building.
							MoveCamera(unitToRelease.transform.position);
							StartCoroutine(waitAnimationTime(1.5f));
							GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
							ReleaseHostage(unitToRelease);
							released = true;
						}
					}
				}
				if (!released)
					Destroy(gameObject);
		
// -------------------------------------------------------------------
			}
			else 
			{
				// A non-hostage energy station is not destroyed here; its waitAnimationTime
				// coroutine destroys it later.
				if (GetComponent<EnergyStation>() == null)
				{
					Destroy(gameObject);
				} 
            }
			// One of the first two explosion prefabs and one of two destroy sounds are chosen at
			// random.
			Instantiate(EffectDemage.Instance.explosionEffects[UnityEngine.Random.Range(0, 2)], transform.position, Quaternion.identity);
			Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, UnityEngine.Random.Range(0, 2));
			
			DestroyObject(healthBar);
		}
        /// <summary>
        /// Unlike OnDeath, this path skips RiseOnDeath, energy station and hostage handling, camera
        /// moves and effects, and destroys the building at once.
        /// </summary>
        public override void OnDeath(bool explEffect)
        {
            base.OnDeath(explEffect);

            curHealth = 0;
            MapManager.Instance.RemoveObject(this);

            SceneManager.Instance.factions[(int)factionId].Buildings.Remove(this);

            // Spawn
            Radiostation();
			
			//destroy field, attached to the building
			if (field != null) 
			{
				Destroy(field);
			}
			
                Destroy(gameObject);
			
			DestroyObject(healthBar);
        }

        /// <summary>
        /// Hides the predicted-damage display on all AI units and buildings.
        /// </summary>
        public void ClearPossibleDmg()
        {
            // Loops by index over the AI faction's units first, then its buildings.
            for (int a = 0; a < SceneManager.Instance.factions[(int)Faction.AI].Units.Count; a++)
            {
                Unit unit = SceneManager.Instance.factions[(int)Faction.AI].Units[a];
                unit.healthController.HidePossibleDmg();
            }

            for (int b = 0; b < SceneManager.Instance.factions[(int)Faction.AI].Buildings.Count; b++)
            {
                BaseBuilding bld = SceneManager.Instance.factions[(int)Faction.AI].Buildings[b];
                bld.HealthBarCntr.HidePossibleDmg();
            }

        }
    }
}
