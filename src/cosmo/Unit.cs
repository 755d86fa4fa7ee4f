using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using melritec.unity.cosmo.achivements;
using melritec.unity.cosmo.units;
using Range = melritec.unity.cosmo.units.Range;


namespace melritec.unity.cosmo {
  public class Unit : BaseUnit {

    public UnitClassType unitType;

    [HideInInspector]
    public GameObject UnitShadow;
    private GameObject heavySphere;

    private float upHeavyShoot;

    private List<Building> unitEnergyStations = null;

    private static GUITexture captainMarker;

    private Vector3 shadowPosition;

    public static Unit shootingUnit;

    private Dictionary<BonusInfoParam, int> m_PickedBonuses = new Dictionary<BonusInfoParam, int>();

    public Dictionary<BonusInfoParam, int> PickedBonuses {
      get {
        return m_PickedBonuses;
      }
    }


    private GameObject pickedBonusIcon;

    public BonusParam[] AvaliableBonuses;

    private UnitAnimationManager aniMgr = null;

    [NonSerialized]
    public Airplane airplane;

    [NonSerialized]
    public Range range;

    [NonSerialized]
    public Fighter fighter;

    [NonSerialized]
    public Heavy heavy;

    [NonSerialized]
    public Art art;


    protected override void Awake() {
      base.Awake();

      for (int i = 0; i < transform.childCount; i++) {
        if (transform.GetChild(i).name.Contains("plane")) {
          UnitShadow = transform.GetChild(i).gameObject;
        }
      }
    }
    
    // Use this for initialization
    protected override void Start () {
      base.Start ();

      aniMgr = GetComponent<UnitAnimationManager>();
      if (aniMgr == null) {
        Log.error("[Unit] UnitAnimationManager is not added on unit: {0}", name);
      }
      if (goEnergyStations != null && goEnergyStations.Length > 0) {
        unitEnergyStations = new List<Building>();
        foreach (GameObject energyStationObject in goEnergyStations) {
          if (energyStationObject == null) {
            Log.error("No energystation specified for unit with ForceField: {0}", gameObject.ToString());
            continue;
          }
          Building energyStation = energyStationObject.GetComponent<Building>();
          if (energyStation == null) {
            Log.error("No 'Building' component on energystation: {0}", energyStationObject.ToString());
            continue;
          }
          unitEnergyStations.Add(energyStation);
        }
      }
      
      if (unitType == UnitClassType.Scout || unitType == UnitClassType.GunTuret)
        airplane = GetComponent<Airplane>();
      
      if (unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret)
        range = GetComponent<Range>();
      
      if (unitType == UnitClassType.Fighter)
        fighter = GetComponent<Fighter>();
      
      if (unitType == UnitClassType.MeleeTank)
        heavy = GetComponent<Heavy>();

      if (unitType == UnitClassType.Arta)
        art = GetComponent <Art>();

      
			block = false;
      updateHealth();
			UpdateHealthBarPos();

      OnBackSootKill += delegate(){
        if (Achivement.Instance != null) {
          Achivement.Instance.killedUnitsBackShoot = 1;
        }
      };

    }
    
    // Update is called once per frame
    protected override void Update () {
      base.Update ();
      
      if (shooted != null) {
        if ( unitType==UnitClassType.Arta ) {
          return;
        }

        if (unitType != UnitClassType.MeleeTank && unitType != UnitClassType.Fighter) {
          shooted.transform.position = 
            Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);
        } else if (unitType == UnitClassType.Fighter) {
          shooted.transform.position =
            Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);

          if (Vector3.Distance(shooted.transform.position, targetPos) <= 0.03f) {
            Destroy(shooted);
          }
        }
      }

      if (unitType == UnitClassType.Fighter && fighter.fighterPath != null) {
        fighter.fighterPath.transform.position = 
          Vector3.Lerp(fighter.fighterPath.transform.position, targetPos, rockSpeed * 2 * Time.deltaTime);
      }
    }

    
    void FixedUpdate() {
      if (shooted != null && unitType == UnitClassType.MeleeTank) {
        shooted.transform.position = Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);
        shooted.transform.position = new Vector3(shooted.transform.position.x, shooted.transform.position.y + upHeavyShoot, shooted.transform.position.z);

        upHeavyShoot -= heavy.deltaupSpeed;

        if (heavySphere != null) {
          heavySphere.transform.position = Vector3.Lerp(heavySphere.transform.position, targetPos, heavy.downShootSpeed * Time.deltaTime);
        }
      }
      
    }
    
    public override void ShowPossibleDmg () {
      if (CurAmmo <= 0 || shootRadiusLeft == 0 || unitType == UnitClassType.Support || factionId == Faction.AI) {
        ClearPossibleDmg();
        return;
      }
      
      for (int i = 0; i < SceneManager.Instance.factions[(int)Faction.AI].Units.Count; i++) {
        Unit enemy = SceneManager.Instance.factions[(int)Faction.AI].Units[i];
        enemy.healthController.ShowPossibleDemage(damage, enemy.CurHealth);
      }
      
      for (int i = 0; i < SceneManager.Instance.factions[(int)Faction.AI].Buildings.Count; i++) {
        BaseBuilding enemy = SceneManager.Instance.factions[(int)Faction.AI].Buildings[i];
        enemy.HealthBarCntr.ShowPossibleDemage(damage, enemy.CurHealth);
      }
    }
        
    // Shooting
    public override void Shoot (BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus) {

      if (unitType == UnitClassType.Transport)
        return;

			if (target.objType == ObjectType.Unit) {
				Unit enemy = target as Unit;
				if (!isBackShoot && enemy.BackShootFirst && !BackShootFirst && enemy.CanBackShoot(this)) {
					enemy.isBackShoot = true;
					enemy.Shoot(this, shootEnd);
					return;
				}
			}

			if (!isBackShoot) shootRadiusLeft = 0;
      
      InputManager.Instance.BreakUndo();
      base.Shoot(target, shootEnd, cameraFocus);
    }
    
    protected override IEnumerator getShooting () {
      shootTarget = null;

      if (animation.IsPlaying("active_idle")) {
        yield return new WaitForSeconds(animation["active_idle"].length - animation["active_idle"].time);
      }

      shootingUnit = this;
      shootObj = this;

      targetPos = new Vector3(shootTarget_.gameObject.transform.position.x, shootTarget_.gameObject.transform.position.y, shootTarget_.gameObject.transform.position.z);
      targetPos = new Vector3(targetPos.x, targetPos.y + 0.7f, targetPos.z);

      flyTime = Vector3.Distance(aniMgr.firePos.transform.position, targetPos)/rockSpeed;

      if (unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret) {
        flyTime = flyTime + range.deltaFlyTime;
      }

      if (unitType == UnitClassType.Scout || unitType == UnitClassType.GunTuret) {
        flyTime = flyTime + airplane.deltaFlyTime;
      }

      if (unitType == UnitClassType.Fighter) {
        flyTime = flyTime + fighter.deltaFlyTime;

        if (flyTime < 0.5f) {
          flyTime += 0.7f;
        }
      }

      if (unitType == UnitClassType.MeleeTank) {
        upHeavyShoot = heavy.upSpeed;

        flyTime = flyTime + heavy.deltaFlyTime;
      }

      if (unitType == UnitClassType.Arta) {
        if ( Vector3.Distance(aniMgr.firePos.transform.position,targetPos)>12f) {
          art.deltaFlyTime = 1.0f;
        } else if ( Vector3.Distance(aniMgr.firePos.transform.position,targetPos)>5f) {
          art.deltaFlyTime = 1.6f;
        } else if ( Vector3.Distance(aniMgr.firePos.transform.position,targetPos)<5f ) {
          art.deltaFlyTime = 1.9f;
        }
        flyTime = flyTime + art.deltaFlyTime;
        art.deltaAngle = UnityEngine.Random.Range(art.minAngle,art.maxAngle);
        art.deltaRadius = UnityEngine.Random.Range(art.minRaius,art.maxRadius);

      }

      aniMgr.Shoot();

			var enemyUnit = shootTarget_ as Unit;
			var enemyBuilding = shootTarget_ as Building;

			if (enemyUnit != null) {
				StatisticsManager.DamageGiven(this, enemyUnit, Mathf.Min(damage, enemyUnit.CurHealth));
			} else if (enemyBuilding != null) {
				StatisticsManager.DamageGiven(this, enemyBuilding, Mathf.Min(damage, enemyBuilding.CurHealth));
			}

			int inflictedDmg = damage;
			if (enemyBuilding != null) {
				enemyBuilding.TakeDamage(damage, flyTime);
			} else {

				if(isBackShoot) {
					inflictedDmg = (int) (damage * 0.5f);
					if(enemyUnit.CurHealth <= inflictedDmg) {
						enemyUnit.m_AdditiolalWait = GetDelayAnimation();
					}
				}

				int disp = (int)(inflictedDmg * 0.1f);
				inflictedDmg += UnityEngine.Random.Range(-disp, disp);
				enemyUnit.TakeDamage(inflictedDmg);
			}

			HealUnit.SupportDemage = inflictedDmg;
			if (enemyUnit != null && enemyUnit.CurHealth <= inflictedDmg) {
				StatisticsManager.UnitKilled(this, enemyUnit);
				if (isBackShoot && !IsEnemy) RiseOnBackshootKill();
			} else if (enemyBuilding != null && enemyBuilding.CurHealth <= inflictedDmg) {
				StatisticsManager.BuildingKilled(this, enemyBuilding);
			}

			yield return new WaitForSeconds(GetDelayAnimation());

			if (curAmmo > 0) {
				if (!IsEnemy || MissionsInfo.CurMissionDifficulty <= MissionDifficulty.Normal) {
					curAmmo--;
				}

				StatisticsManager.AmmoShot(this, 1);
				if (!IsEnemy) {
					UIController.Instance.UpdateAmmo(this);
				}
			}
			if (isBackShoot) {
				backShootLeft--;
				isBackShoot = false;
				if (BackShootFirst && !enemyUnit.BackShootFirst && !enemyUnit.IsDead) {
					enemyUnit.Shoot(this, mthShootEnd);
					mthShootEnd = null;
				} else if (mthShootEnd != null) {
					mthShootEnd(enemyUnit, TaskType.Shoot);
					mthShootEnd = null;
				}

			} else if (enemyUnit != null && enemyUnit.CanBackShoot(this) && !enemyUnit.IsDead) {
				enemyUnit.isBackShoot = true;
				enemyUnit.Shoot(this, mthShootEnd);
				mthShootEnd = null;
			}
			if (mthShootEnd != null) {
				mthShootEnd(this, TaskType.Shoot);
				mthShootEnd = null;
			}

			if (EndShoot != null) {
				EndShoot(this);
			}

			OnShootEnd();
			shooted = null;
			shootTarget_ = null;
		}

    public bool CanBackShoot(Unit target) {
      if (target == null || CurAmmo <= 0) return false;
      if (unitType == UnitClassType.Arta && MapManager.Instance.CellsDistance(MapPosition, target.MapPosition) <= 1)
        return false;
      return (backShootLeft > 0 && MapManager.Instance.CellsDistance(target.MapPosition, MapPosition) <= CurShootRadius && MapManager.Instance.CheckLOS(target.MapPosition, MapPosition, ShootType));
    }

    public override float GetDelayAnimation () {
      float aniLength = animation["shoot"].length;
      if (unitType == UnitClassType.Arta) {
        ParticleSystem ps = null;
        for (int i = 0; i < rocket.transform.childCount; i++) {
          ps = rocket.transform.GetChild(i).GetComponent<ParticleSystem>();
          if (ps != null) {
            break;
          }
        }
        if (ps == null) {
          Debug.LogWarning("particle system not found");
        } else {
          aniLength = Mathf.Max(ps.duration+ps.startLifetime, aniLength);
        }
      } else if (unitType == UnitClassType.Fighter) {
        ParticleSystem ps = rocket.GetComponent<ParticleSystem>();
        aniLength = aniLength + ps.duration + 0.2f;
      } else if (unitType == UnitClassType.MeleeTank) {
        aniLength = aniLength + 2.2f;
      } else if (unitType == UnitClassType.RangeTank) {
        aniLength = aniLength + 1;
      } else if (unitType == UnitClassType.Scout) {
        aniLength = aniLength + 0.4f;
      }

      return aniLength;
    }
    
    // Particles
    public void BulletEffect () {
      if (unitType == UnitClassType.Scout || unitType == UnitClassType.GunTuret) {
        StartCoroutine(ScoutShoot(airplane.bulletCount, airplane.bulletShootTime));
      } else if (unitType == UnitClassType.MeleeTank) {
        shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
        StartCoroutine(HeavyShoot(shooted, heavy.timeOfSecondPart));
      } else if (unitType == UnitClassType.Arta) {
        art.rocketShoot = UnityEngine.Random.Range(art.minRocketShoot,art.maxRocketShoot);
        for (int i=0;i<art.rocketShoot;i++) {
          shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
          art.artList.Add(shooted);
          ParticleSystem newParticle = null;
          GameObject newSooted = shooted;
          var generator = shooted.GetComponent<PathGenerator>();
          generator.OnEndMove += () => {
            generator.enabled = false;
            generator.renderer.enabled = false;
            for (int j = 0; j < newSooted.transform.childCount; j++) {
              newParticle = newSooted.transform.GetChild(j).GetComponent<ParticleSystem>();
              if (newParticle == null) {
                newSooted.transform.GetChild(j).renderer.enabled = false;
              }
            }
            Destroy(newSooted, newParticle.duration + newParticle.startLifetime);
          };
        }
      } else if (unitType == UnitClassType.Fighter) {
        shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
        Destroy(shooted, flyTime - 0.2f);
      } else {
        shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
        Destroy(shooted, animation["shoot"].length);
      }
    }
    
    private void ShowHitEffect () {
      if (shootingUnit == null)
        return;
      
      Vector3 offset = new Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z);

      if (shootingUnit.unitType == UnitClassType.Scout || shootingUnit.unitType == UnitClassType.GunTuret) {
        StartCoroutine(ScoutHitEffect(5, 0.25f, offset));
      } else if (shootingUnit.unitType == UnitClassType.MeleeTank) {
        hitEf = Instantiate(EffectDemage.hitEffects[1], offset, Quaternion.identity) as GameObject;
      } else if (shootingUnit.unitType == UnitClassType.RangeTank || shootingUnit.unitType == UnitClassType.LaserTuret) {
        hitEf = Instantiate(EffectDemage.hitEffects[2], offset, Quaternion.identity) as GameObject;
      } else if (shootingUnit.unitType == UnitClassType.Fighter) {
        hitEf = Instantiate(EffectDemage.hitEffects[3], offset, Quaternion.identity) as GameObject;
      } else if (shootingUnit.unitType == UnitClassType.Arta) {
        hitEf = Instantiate(EffectDemage.hitEffects[4], offset, Quaternion.identity) as GameObject;
        Effects.Instance.PlaySound(Effects.Instance.Art, 1);
      }
      
      Destroy(hitEf, 2);
    }
    
    protected override void OnShootEnd () {
      List<Unit> allFriendlyUnits = SceneManager.Instance.factions[(int)factionId].Units;
      foreach (Unit unit in allFriendlyUnits) {
        if (unit is HealUnit) {
          HealUnit healUnit = (HealUnit)unit;
          if (!healUnit.IsDead && MapManager.Instance.CellsDistance(healUnit.MapPosition, MapPosition) <= 1) {
            healUnit.RestoreUnit(this);
          }
        }
      }
    }
    
    public override void ShowPopUpText (string text, Color color) {
      // Offset for diplaying
      Vector3 offset = transform.position;
      offset.y += 2.5f;
      
      // Show hit result
      var hit = Instantiate(PrefabsLibrary.Instance.HitAnimationPrefab, offset, Camera.main.transform.rotation) as GameObject;
      hit.transform.GetChild(0).GetComponent<UILabel>().color = color;
      hit.GetComponent<HitAnimationText>().SetObject(offset, text);
    }
    
    private IEnumerator HeavyShoot (GameObject shootSphere, float waitTime) {
      yield return new WaitForSeconds(waitTime);
      
      heavySphere = Instantiate(heavy.heavyShoot, shootSphere.transform.position, Quaternion.identity) as GameObject;

      yield return new WaitForSeconds(heavy.deltaSecondPartDestroy);

      Destroy(heavySphere);
      Destroy(shooted);
    }
    
    private IEnumerator ScoutShoot (int count, float waitTime) {
      for (int i = 0; i < count; i++) {
        shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;

        yield return new WaitForSeconds(waitTime);

        Destroy(shooted);

        if (factionId == Faction.AI) {
          OptionsWindows.TryVibrate();
        }
      }
    }
    
    private IEnumerator ScoutHitEffect (int count, float waitTime, Vector3 pos) {
      for (int i = 0; i < count; i++) {
        hitEf = Instantiate(EffectDemage.hitEffects[0], pos, Quaternion.identity) as GameObject;
        
        yield return new WaitForSeconds(waitTime);
        
        Destroy(hitEf);
      }
    }
    
    protected override IEnumerator WaitFlyTime(int d) {
      yield return new WaitForSeconds(flyTime);
      
      ShowPopUpText("-" + Mathf.Min(d, CurHealth).ToString(), Color.red);
      
      curHealth -= d;
      
      ShowHitEffect();
      aniMgr.Hit();

      if (curHealth <= 0) {
        DestroyTarget();
      } else if (factionId == Faction.Human) {
        OptionsWindows.TryVibrate();
      }

			updateHealth();
			
			block = false;
		}
		
		protected override void DestroyTarget() {
      
      if (factionId == Faction.AI) {
        if (Achivement.Instance != null) {
          Achivement.Instance.killedUnits = 1;
        }
        
        if (shootingUnit != null && Achivement.Instance != null) {
          
          if (shootingUnit.unitType == UnitClassType.Fighter) {
            Achivement.Instance.killedUnitsFighter = 1;
          }
          
          if (shootingUnit.unitType == UnitClassType.Arta) {
            Achivement.Instance.killedUnitsArt = 1;
          }
          
          if (shootingUnit.isCaptain) {
            Achivement.Instance.killedUnitsCaptain = 1;
          }
        }
        
        GameSettings.Instance.AddMoney(MissionsInfo.MissionReward[Mission.Instance.Id-1].MoneyForKillerEnemy);
        UIInfoBar.Instance.RefreshMoney();
        
        if (Achivement.Instance != null) {
          Achivement.Instance.earnMoney = MissionsInfo.MissionReward[Mission.Instance.Id-1].MoneyForKillerEnemy;
        }
      }
      
      if (factionId == Faction.Human) {
        OptionsWindows.TryVibrate();
      }
      
      aniMgr.Death();
      OnDeath();
    }

    private IEnumerator DestroyRocket () {

      if (unitType == UnitClassType.RangeTank) {
        yield return new WaitForSeconds (flyTime + range.deltaRocketDestroy);
      } else if (unitType == UnitClassType.Fighter) {
        yield return new WaitForSeconds (flyTime + fighter.deltaRocketDestroy);
      } else if (unitType == UnitClassType.MeleeTank) {
        yield return new WaitForSeconds (flyTime + heavy.deltaRocketDestroy);
      } else if (unitType == UnitClassType.Arta) {
        yield return new WaitForSeconds (flyTime + art.deltaRocketDisable);
        for (int i = 0; i < art.artList.Count;i++) {
          art.artList[i].gameObject.renderer.enabled = false;


          for (int j = 0; j < art.artList[i].gameObject.transform.childCount; j++) {
            art.artList[i].gameObject.transform.GetChild(j).gameObject.renderer.enabled = false;
          }
        }

        Effects.Instance.StopPlaying();
        Effects.Instance.PlaySound(Effects.Instance.Art, 1);

        Debug.Log(Effects.Instance.Art[1].name);
        yield return new WaitForSeconds (flyTime + art.deltaRocketDestroy);

        for (int i = 0; i < art.artList.Count - 1; i++) {
          Destroy(art.artList[i].gameObject);
        }

        art.artList.Clear();
      } else { 
        yield return new WaitForSeconds (flyTime);
      }

      Destroy (shooted);
    }

    // Moving
    public override void Move (Vector3[] path, EndOfTaskDelegate moveEnd)
    {
      if (unitType == UnitClassType.GunTuret || unitType == UnitClassType.LaserTuret)
        return;
      // Exit if path zero
      if (path.Length < 2) {
        return;
      }
      
      Shadow.Instance.enabled = true;
      
      InputManager.Instance.EnableMovingInput = false;
      InputManager.Instance.ForUndo(this);
      prevMoveDist = 1000f;
      movePath = path;
      movePathStep = movePath.Length - 2;
      mthMoveEnd = moveEnd;
      
      if (mthMoveStart != null) {
        mthMoveStart(this, TaskType.Move);
        mthMoveStart = null;
      }
      
      if (factionId == Faction.AI) {
        MoveCameraToUnit();
      }
      
      if (unitType != UnitClassType.RangeTank) {
        aniMgr.Move();
      }
    }
    
    protected override void updateMoving () {
			if (BaseCameraManager.isMoving) {
				return;
			}

			Vector3 targetDirection = movePath[movePathStep] - movePath[movePathStep +1];

			if (MoveType == UnitMoveType.Fly) {
				targetDirection = movePath[0] - movePath[movePath.Length-1];
			}

			Vector3 targetMoveDirection = targetDirection.normalized;

			moveDirection = Vector3.RotateTowards(new Vector3(moveDirection.x, 0, moveDirection.z), targetMoveDirection,
												maxRadiansDelta * Mathf.Deg2Rad, maxMagnitudeDelta);
			
			float ang = Vector3.Angle(moveDirection, targetMoveDirection);
			
			if (ang < noMoveRotationMinAngle) {

        float moveDelta = Time.deltaTime * moveSpeed;
        float distToNode = 0;
        
        if (MoveType != UnitMoveType.Fly) {
          distToNode = Vector3.Distance(transform.position, movePath[movePathStep]);
        } else {
          distToNode = Vector3.Distance(transform.position, new Vector3(movePath[0].x, transform.position.y, movePath[0].z) )
                    / (movePathStep + 1);
        }

        if (MoveType == UnitMoveType.Fly && !buildingOnWay && !hitOnce) {
          hitOnce = true;

          float distUnittoPoint = Vector3.Distance(movePath[movePath.Length-1], movePath[0]);

          wayBuildingHeight = BuildingOnTheWayHeight(targetMoveDirection, distUnittoPoint);

          if (wayBuildingHeight > 0) {
            Shadow.Instance.enabled = false;
            shadowPosition = new Vector3 (UnitShadow.transform.position.x, 0f, UnitShadow.transform.position.z);
            UnitFly(new Vector3(transform.position.x, transform.position.y+wayBuildingHeight, transform.position.z));
            buildingOnWay = true;
            unitFlyOver = true;
          }
        } 

        if (wayBuildingHeight > 0 && buildingOnWay) {
          return;
        }

        if (unitType == UnitClassType.RangeTank) {
          aniMgr.Move();
        }

        if (distToNode < moveDelta || prevMoveDist < distToNode) {

          if (MoveType != UnitMoveType.Fly) {
            transform.position = movePath[movePathStep];
          } else {

            if (movePathStep <= 0) {  

              if (buildingOnWay) {
                buildingOnWay = false;
                shadowPosition = new Vector3 (movePath[0].x, 0, movePath[0].z);

                UnitFly(movePath[0]);
              } else {
                transform.position = movePath[0];
              }

              hitOnce = false;
              StartCoroutine(TimeUpdateHealthBarPos(0.2f));
            }
          }

          int bonusIndex = getBonusIndex();

          if (bonusIndex >= 0 ) {
            try {
              Vector3 pos = transform.position;
              pos.y += 2.5f;

              if (CaptureFlag != null && CaptureFlag.GetComponent<FlagManager>().isDamaged) {
                pos.y += 1.5f;
              }

              if (pickedBonusIcon != null) {
                pickedBonusIcon.GetComponent<BonusInfo>().Fadeout();
              }

              if (unitType == UnitClassType.MeleeTank 
                  && BonusManager.BonusObjects[bonusIndex].HideBonus == BonusInfoParam.Sniper) {
                BonusManager.BonusObjects[bonusIndex].HideBonus = BonusInfoParam.Nitro;
              }

              pickedBonusIcon = Instantiate(
                BonusManager.GetObjectHasType(BonusManager.BonusObjects[bonusIndex].HideBonus), pos, Quaternion.identity)
                              as GameObject;


              GetBonusEffect(BonusManager.BonusObjects[bonusIndex].HideBonus);

              if (BonusManager.BonusObjects[bonusIndex].HideBonus != BonusInfoParam.Suicide )
                pickedBonusIcon.transform.parent = transform;

              BonusManager.BonusObjects[bonusIndex].PickupAnim();

              if (factionId == Faction.Human) {
                Effects.Instance.PlayGameEffect(Effects.Instance.bonusPickUp);
                if (Achivement.Instance != null) {
                  Achivement.Instance.collectBonus = 1;
                }
                ShowPopUpText(pickedBonusIcon.GetComponent<BonusInfo>().Type.ToString(), Color.green);
                InputManager.Instance.BreakUndo();
              }
            }
            catch (ArgumentException exc){

              Debug.LogError("Effect Object not found. Destroy main object\n" + exc.ToString());

              Destroy(BonusManager.BonusObjects[bonusIndex].gameObject);
            }
          }

          moveRadiusLeft--;
          prevMoveDist = 1000f;
          if (--movePathStep < 0)
            EndUnitMove();

        } else {
          prevMoveDist = distToNode;
          transform.position += targetMoveDirection * moveDelta;
        }

      }
      
      if (moveDirection.magnitude < 0.0001f) {
				Log.warning("Unit::updateMoving moveDirection=({0}, {1}, {2}) targetDirection=({3}, {4}, {5}) currentAngle={6} dist={7}",
										moveDirection.x, moveDirection.y, moveDirection.z,
										targetDirection.x, targetDirection.y, targetDirection.z,
										ang, targetDirection.magnitude);
			}
			transform.rotation = Quaternion.LookRotation(moveDirection);
      UpdateHealthBarPos();
    }
   
    private void UnitFly (Vector3 target) {
      iTween.MoveTo (gameObject, iTween.Hash("position", target, "time", 1, "oncomplete", "OnEndFly"));
      iTween.MoveTo (UnitShadow, shadowPosition, 1f);
    }

    protected virtual void OnEndFly () {
      wayBuildingHeight = 0;

      if (!buildingOnWay && mthMoveEnd != null) {
        mthMoveEndCall();
        unitFlyOver = false;

        Mission.Instance.ActivateTileInCell(MapPosition, this, false);
      }
    }
    
    public void GetBonusEffect (BonusInfoParam type) {
      switch (type) {
      case BonusInfoParam.Heal:
        curHealth = health;
        updateHealth();

        if (OnFire) {
          SniffOut();
        }
        break;
      case BonusInfoParam.Reload:
        if (CurAmmo == 0) {
          RestoreAmmo();
          ShowPossibleDmg();
        } else {
          RestoreAmmo();
        }
        break;
      case BonusInfoParam.Nitro:
        int[] nBonus = {0, 0, 0, 1, 0, 0};
        AddPickedBonuses(nBonus);
        
        if (m_PickedBonuses.ContainsKey(BonusInfoParam.Nitro)) {
          m_PickedBonuses[BonusInfoParam.Nitro] = m_PickedBonuses[BonusInfoParam.Nitro] + 1;
        } else {
          m_PickedBonuses.Add(BonusInfoParam.Nitro, 1);
        }

        mthMoveStart += NitroBonusEffectEndHandler;
        
        if (factionId == Faction.Human && !IsMoving) {
          if (InputManager.Instance.GetSelectedUnit() != null) {
            InputManager.Instance.SelectUnit(InputManager.Instance.GetSelectedUnit(), true);
          }
        }
        break;
      case BonusInfoParam.Sniper:
        if (unitType == UnitClassType.Support)
          break;
        int[] sBonus = {0, 0, 1, 0, 0, 0};
        AddPickedBonuses(sBonus);
        if (m_PickedBonuses.ContainsKey(BonusInfoParam.Sniper)) {
          m_PickedBonuses[BonusInfoParam.Sniper] = m_PickedBonuses[BonusInfoParam.Sniper] + 1;
        } else {
          m_PickedBonuses.Add(BonusInfoParam.Sniper, 1);
        }
        
        mthShootEnd += SniperBonusEffectEndHandler; 
        
        if (factionId == Faction.Human && !IsMoving) {
          if (InputManager.Instance.GetSelectedUnit() != null) {
            InputManager.Instance.SelectUnit(InputManager.Instance.GetSelectedUnit(), true);
          }
        }
        break;
      case BonusInfoParam.DoubleDamage:
        if (unitType == UnitClassType.Support)
          break;
        int[] damageBonus = {0, damage, 0, 0, 0, 0};
        AddPickedBonuses(damageBonus);

        if (m_PickedBonuses.ContainsKey(BonusInfoParam.DoubleDamage)) {
          m_PickedBonuses[BonusInfoParam.DoubleDamage] = m_PickedBonuses[BonusInfoParam.DoubleDamage] + 1;
        } else {
          m_PickedBonuses.Add(BonusInfoParam.DoubleDamage, 1);
        }
        
        if (factionId == Faction.Human && InputManager.Instance.GetSelectedUnit() != null) {
          ShowPossibleDmg();
        }
        
        mthShootEnd += DoubleDamageEffectEndHandler;
        break;
      case BonusInfoParam.Explosion:
        // Find enemy faction, make random blow up
        foreach (FactionManager factionManager in SceneManager.Instance.factions) {
          if (factionManager.FactionId != factionId) {
            
            if (factionManager.Units.Count == 1 && factionManager.Units[0].isCaptain) {
              break;
            }

            int unitId = 0;
            do {
              unitId = UnityEngine.Random.Range(0, factionManager.Units.Count);
            } while(factionManager.Units[unitId].isCaptain);
            
            if (factionId == Faction.Human) {
              StartCoroutine(MoveCameraToUnitEndDestroy(factionManager.Units[unitId]));
            } else {
              factionManager.Units[unitId].DestroyTarget();
              StatisticsManager.UnitLost(factionManager.Units[unitId].factionId);
            }
            
            break;
          }
        }
        break;
      case BonusInfoParam.Damage:
        if (CurHealth < health / 2 || CurHealth == 1) {
          InputManager.Instance.SelectUnit(null, false);
          StatisticsManager.UnitLost(factionId);
          DestroyTarget();
        } else {
          // Decrease to 50%
          curHealth -= curHealth/2;
          updateHealth();
          if (factionId == Faction.Human) {
            OptionsWindows.TryVibrate();
          }
        }
        break;
      case BonusInfoParam.Armageddon:
        BonusManager.Instance.Armageddon();
        
        foreach (FactionManager factionManager in SceneManager.Instance.factions) {
          for (int i = 0; i < factionManager.Units.Count; i++) {
            if (!factionManager.Units[i].isCaptain && !factionManager.Units[i].IsDead) {
              if (factionManager.Units[i].CurHealth < factionManager.Units[i].health  / 2 || factionManager.Units[i].CurHealth == 1) {
                if (InputManager.Instance.GetSelectedUnit() != null
                    && InputManager.Instance.GetSelectedUnit() == factionManager.Units[i]) {
                  InputManager.Instance.SelectUnit(null, false);
                }
                
                Unit destroyedUnit = factionManager.Units[i];
                destroyedUnit.DestroyTarget();
                i--;

                StatisticsManager.UnitLost(destroyedUnit.factionId);
              } else {
                factionManager.Units[i].curHealth /= 2;
                factionManager.Units[i].updateHealth();
              }
            }
          }
        }
        break;
      case BonusInfoParam.Haste:
        foreach(Unit unit in SceneManager.Instance.factions[(int)factionId].Units) {
          int[] hBonus = {0, 0, 0, 1, 0, 0};
          unit.AddPickedBonuses(hBonus);
          
          if (unit.m_PickedBonuses.ContainsKey(BonusInfoParam.Nitro)) {
            unit.m_PickedBonuses[BonusInfoParam.Nitro] = unit.m_PickedBonuses[BonusInfoParam.Nitro] + 1;
          } else {
            unit.m_PickedBonuses.Add(BonusInfoParam.Nitro, 1);
          }
          
          unit.mthMoveStart += unit.NitroBonusEffectEndHandler;
        }
        
        if (factionId == Faction.Human && !IsMoving) {
          if (InputManager.Instance.GetSelectedUnit() != null) {
            InputManager.Instance.SelectUnit(InputManager.Instance.GetSelectedUnit(), true);
          }
        }
        break;
      case BonusInfoParam.Recharge:
        foreach(Unit unit in SceneManager.Instance.factions[(int)factionId].Units) {
          unit.RestoreAmmo();
        }
        break;
      case BonusInfoParam.Repair:
        foreach(Unit unit in SceneManager.Instance.factions[(int)factionId].Units) {
          unit.curHealth = unit.health;
          unit.updateHealth();
          
          if (unit.OnFire) {
            unit.SniffOut();
          }
        }
        break;
      case BonusInfoParam.Suicide:
        InputManager.Instance.SelectUnit(null, false);
        DestroyTarget();
        StatisticsManager.UnitLost(factionId);
        break;
      case BonusInfoParam.Disarm:
        foreach (FactionManager factionManager in SceneManager.Instance.factions) {
          if (factionManager.FactionId != factionId) {
            foreach(Unit unit in factionManager.Units) {
              if (unit.CurAmmo != 0) {
                unit.curAmmo--;
                
                if (factionManager.FactionId == Faction.Human) {
                  UIController.Instance.UpdateAmmo(unit);
                }
              }
            }
          }
        }
        break;
      }
    }
    
    private void DoubleDamageEffectEndHandler(BaseUnit unit, TaskType tt) {
      int[] damageDebuff = {0, damage / 2, 0, 0, 0, 0};
      RemovePickedBonus(damageDebuff);
      
      m_PickedBonuses[BonusInfoParam.DoubleDamage] = m_PickedBonuses[BonusInfoParam.DoubleDamage] - 1;
      if (m_PickedBonuses[BonusInfoParam.DoubleDamage] <= 0) {
        m_PickedBonuses.Remove(BonusInfoParam.DoubleDamage);
      }
    }
    
    private void NitroBonusEffectEndHandler(BaseUnit unit, TaskType tt) {
      moveRadius--;
      pickedBonus[(int) UnitInfoParams.MoveRange]--;
      
      m_PickedBonuses[BonusInfoParam.Nitro] = m_PickedBonuses[BonusInfoParam.Nitro] - 1;
      if (m_PickedBonuses[BonusInfoParam.Nitro] <= 0) {
        m_PickedBonuses.Remove(BonusInfoParam.Nitro);
      }
    }
    
    private void SniperBonusEffectEndHandler(BaseUnit unit, TaskType tt) {
      int[] sniperDeBonus = {0, 0, 1, 0, 0, 0};
      RemovePickedBonus(sniperDeBonus);
      
      m_PickedBonuses[BonusInfoParam.Sniper] = m_PickedBonuses[BonusInfoParam.Sniper] - 1;
      if (m_PickedBonuses[BonusInfoParam.Sniper] <= 0) {
        m_PickedBonuses.Remove(BonusInfoParam.Sniper);
      }
    }
    
    public void BuyBonus (BonusInfoParam type, int bonusCost) {
      if (GameSettings.Instance.Money < bonusCost) {
        return;
      }
      
      GameSettings.Instance.RemoveMoney(bonusCost);
      
      Mission.Instance.BoughtBonusCount *= BonusParam.Multiply;

      Vector3 pos = transform.position;
      pos.y += 2.5f;

      if (pickedBonusIcon != null) {
        pickedBonusIcon.GetComponent<BonusInfo>().Fadeout();
      }

      pickedBonusIcon = Instantiate(BonusManager.GetObjectHasType(type), pos, Quaternion.identity) as GameObject;

      GetBonusEffect(type);
      
			pickedBonusIcon.transform.parent = transform;

      if (Achivement.Instance != null) {
        Achivement.Instance.buyPower = 1;
      }

      Effects.Instance.PlayGameEffect(Effects.Instance.bonusPickUp);
    }
    
    public override void OnDeath() {
      // Reset steps
      movePathStep = 0;
      movePath = null;
      
      // Deattach flag
      if (CaptureFlag != null) {
        FlagManager flag = CaptureFlag.GetComponent<FlagManager>();
        flag.DeatachFlag(this);
      }

      // Remove object from map
      MapManager.Instance.RemoveObject(this);
      
      // Remove hp display
      DestroyObject(healthBar);
      
      if (IsEnemy) {
        SceneManager.Instance.factions[(int)Faction.AI].Units.Remove(this);
        gameObject.SetActive(false);
        DestroyObject(gameObject, m_AdditiolalWait);
      } else {
        curHealth = 0;
        healthBar = null;
        curAmmo = 0;
        
        UIController.Instance.UpdateHealth(this);
        UIController.Instance.UpdateAmmo(this);
        transform.position = Constants.sEndOfWorldPos;
        gameObject.SetActive(false);
      }
      
      RiseOnDeath();
    }
    
    public void AddPickedBonuses (int[] pBonuses) {
      damage += pBonuses[(int) UnitInfoParams.Damage];
      shootRadius += pBonuses[(int) UnitInfoParams.AttackRange];
      shootRadiusLeft += pBonuses[(int) UnitInfoParams.AttackRange];
      moveRadius += pBonuses[(int) UnitInfoParams.MoveRange];
      moveRadiusLeft += pBonuses[(int) UnitInfoParams.MoveRange];
      
      if (unitType == UnitClassType.Support)
        GetComponent<HealUnit>().addHP += pBonuses[(int) UnitInfoParams.RestoreHP];
      for (int i=0; i<BaseUnit.UnitParamCount; i++) {
        pickedBonus[i] += pBonuses[i];
      }
    }
    
    public void RemovePickedBonus (int[] pBonuses) {
      damage -= pBonuses[(int) UnitInfoParams.Damage];
      shootRadius -= pBonuses[(int) UnitInfoParams.AttackRange];
      shootRadiusLeft -= pBonuses[(int) UnitInfoParams.AttackRange];
      moveRadius -= pBonuses[(int) UnitInfoParams.MoveRange];
      moveRadiusLeft -= pBonuses[(int) UnitInfoParams.MoveRange];
      
      if (unitType == UnitClassType.Support)
        GetComponent<HealUnit>().addHP -= pBonuses[(int) UnitInfoParams.RestoreHP];
      for (int i=0; i<BaseUnit.UnitParamCount; i++) {
        pickedBonus[i] -= pBonuses[i];
      }
    }
    
    public int[] GetPickedBonus () {
      return pickedBonus;
    }
    
    public void AddParamBonuses (int[] pBonuses) {
      for (int i=0; i<UnitParamCount; i++) {
        bonusParams[i] += pBonuses[i];
      }
    }
    
    public int[] GetParamBonuses () {
      return bonusParams;
    }
    
    public void AddPercentParamBonuses (float[] pPercentBonuses) {
      for (int i=0; i<UnitParamCount; i++) {
        percentBonuses[i] += pPercentBonuses[i];
      }
    }
    
    public void ApplyBonuses (bool restoreCurrent) {
      for (int i=0; i<UnitParamCount; i++) {
        switch ((UnitInfoParams) i) {
        case UnitInfoParams.Health:
          health = correctParamValue((int) (percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Health);
          if (restoreCurrent) {
            curHealth = health;
          }
          break;
        case UnitInfoParams.Damage:
          damage = correctParamValue((int) (percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Damage);
          break;
        case UnitInfoParams.AttackRange:
          shootRadius = correctParamValue((int) (percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.AttackRange);
          break;
        case UnitInfoParams.MoveRange:
          moveRadius = correctParamValue((int) (percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.MoveRange);
          break;
        case UnitInfoParams.Ammo:
          ammo = correctParamValue((int) (percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Ammo);
          if (restoreCurrent) {
            curAmmo = ammo;
          }
          break;
        }
      }
    }
    
    protected int getBonusIndex () {
      for (int i=0; i<BaseBonusManager.BonusObjCount; i++) {
        if (MapManager.Instance.GetCellIndexByPosition(movePath[movePathStep]) == BonusManager.BonusObjects[i].MapPosition) {
          if (factionId == Faction.Human) {
            OptionsWindows.TryVibrate();
          }
          return i;
        }
      }
      return -1;
    }
    
    private float BuildingOnTheWayHeight (Vector3 direction, float distance) {
      float height = 0f;
      
      if (MoveType == UnitMoveType.Fly && !buildingOnWay) {
        
        Ray ray = new Ray (Model.renderer.bounds.center, direction);
        
        foreach (Renderer renderer in SceneManager.Instance.StaticObjectsRenderers) {
          
          if (renderer == null || Vector3.Distance(transform.position, renderer.transform.position) > distance) {
            continue;
          }
          
          Transform trans = findBuildingOnWay(renderer.transform, ray, distance);
          
          if (trans != null) {
            Debug.Log(trans.name);
            height = trans.renderer.bounds.size.y > height ? trans.renderer.bounds.size.y : height;
          }
        }
      }
      
      return height;
    }
    
    private Transform findBuildingOnWay (Transform trans, Ray ray, float d) {
      Transform target = null;
      
      // Top point
      Ray findingRay = ray;
      findingRay.origin += transform.up * (Model.localBounds.extents.y * transform.localScale.y);
      
      if (trans.renderer.bounds.IntersectRay (findingRay)) {
        target = trans;
      }
      
      // Down point
      findingRay = ray;
      findingRay.origin -= transform.up * (Model.localBounds.extents.y * transform.localScale.y); 
      if (trans.renderer.bounds.IntersectRay (findingRay)) {
        target = target != null ? trans.renderer.bounds.size.y > target.renderer.bounds.size.y ? trans : target : trans;
      }
      
      // Left side
      findingRay = ray;
      findingRay.origin -= transform.right * (Model.localBounds.extents.z - 0.4f * transform.localScale.x); 
      if (trans.renderer.bounds.IntersectRay (findingRay)) {
        target = target != null ? trans.renderer.bounds.size.y > target.renderer.bounds.size.y ? trans : target : trans;
      }
      
      // Right side
      findingRay = ray;
      findingRay.origin += transform.right * (Model.localBounds.extents.z - 0.4f * transform.localScale.x); 
      if (trans.renderer.bounds.IntersectRay (findingRay)) {
        target = target != null ? trans.renderer.bounds.size.y > target.renderer.bounds.size.y ? trans : target : trans;
      }
      
      return target;
    }
    
    public override void updateHealth() {
      base.updateHealth ();

      if (UIController.Instance != null) { // exluce mission editor
			  UIController.Instance.UpdateHealth(this);
		  }
		}
		
		public override void RestoreAmmo() {
			base.RestoreAmmo();
			if (!IsEnemy) {
				UIController.Instance.UpdateAmmo(this);
			}
		}
		
		protected override void EndUnitMove() {
			if (movePath != null) {
				Point point = MapManager.Instance.GetCellIndexByPosition(movePath[movePath.Length-1]);
				Mission.Instance.ActivateTileInCell(point , this, true);
				MapManager.Instance.MoveObject(this, MapManager.Instance.GetCellIndexByPosition(movePath[0]));
			}
			
			movePath = null;
			
			OnMoveEnd();

      if (mthMoveEnd != null && !unitFlyOver) {
				mthMoveEndCall();
			}
			
			if (EndMove != null) {
				EndMove(this);
			}
			
			aniMgr.EndMoving();

      if (!unitFlyOver) {
        Mission.Instance.ActivateTileInCell(MapPosition, this, false);
        Shadow.Instance.enabled = false;
      }
		}
		
		protected int correctParamValue (int paramValue, UnitInfoParams paramType) {
			if (paramValue < 0) {
				paramValue = 0;
			} else if (paramValue > PrefabsLibrary.Instance.GetMaxParamValue(paramType)) {
				paramValue = PrefabsLibrary.Instance.GetMaxParamValue(paramType);
			}
			
			if (endlessAmmo) {
				PrefabsLibrary.Instance.SetMaxParamValue((int) UnitInfoParams.Ammo, 99);
			}
			
			return paramValue;
		}
		
		protected IEnumerator MoveCameraToUnitEndDestroy (Unit to) {
			InputManager.Instance.EnableMovingInput = false;
			to.MoveCameraToUnit();
			
			yield return new WaitForSeconds(1.5f);
			
			to.DestroyTarget();
			StatisticsManager.UnitLost(to.factionId);
			
			yield return new WaitForSeconds(2f);
			
			MoveCameraToUnit();
			
			yield return new WaitForSeconds(1f);
			
			InputManager.Instance.EnableMovingInput = true;
		}
		
		protected override void OnMoveEnd () {
			
			Point[] points = MapManager.Instance.GetCellNeighborsIndexes(MapPosition, 1);
			
			foreach (Point point in points) {
				
				BaseObject obj = MapManager.Instance.GetObjectByCellIndex(point);
				
				if (obj is HealUnit) {
					HealUnit healUnit = (HealUnit) obj;
					if (!healUnit.IsDead) {
						healUnit.RestoreUnit(this);
					}
				}
			}
		}
		
		 protected override void InitHealthBar () {
				 if (SceneManager.Instance != null) {
					 healthBar = Instantiate(PrefabsLibrary.Instance.healthBarPrefab) as GameObject;
					 healthController = healthBar.GetComponent<HealthBarController>();
					 
					 healthBar.transform.rotation = Camera.main.transform.rotation;
					 healthYOffset = 0;
					 healthZOffset = 0;
					 
					 healthYOffset = Model.renderer.bounds.center.y - Model.renderer.bounds.extents.y;
					 healthZOffset = Model.renderer.bounds.extents.z / 2f;
					 
					 if (MoveType == UnitMoveType.Fly) {
						  healthYOffset -= 0.5f;
					 }
					 
					 ShowHealthBar(true);
				 }
		 }


		public override void ClearPossibleDmg () {
      for (int i = 0; i < SceneManager.Instance.factions[(int)Faction.AI].Units.Count; i++) {
        Unit enemy = SceneManager.Instance.factions[(int)Faction.AI].Units[i];
        enemy.healthController.HidePossibleDmg();
      }
      
      for (int i = 0; i < SceneManager.Instance.factions[(int)Faction.AI].Buildings.Count; i++) {
        BaseBuilding enemy = SceneManager.Instance.factions[(int)Faction.AI].Buildings[i];
        enemy.HealthBarCntr.HidePossibleDmg();
      }
    }
	}
}
