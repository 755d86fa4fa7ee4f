/*
 * Drives a unit's animations, sounds and muzzle effects from calls such as Move, Shoot, Hit and
 * EndMoving, choosing per unit type. Update counts time for player units and, after a random wait,
 * plays an active idle clip unless blocked or capturing; Move and Shoot block it through
 * m_CanCallActiveIdle, and ResetActiveIdle, called after moving, hits and each shot effect,
 * unblocks it and restarts the timer. Shot effects run as a coroutine that spawns muzzle objects
 * at firePos, triggers unit.BulletEffect and destroys the objects after type-specific delays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
public class UnitAnimationManager : BaseUnitAnimationManager {
	public GameObject shootExp, firePos;
	public float shootFrame;
	Unit unit;
	
	// for Tank, Heavy and other
	UnitClassType unitType = UnitClassType.Airplane;
	GameObject shootExpl;
	
	//--------ACTIVE IDLE----------

	public int TimeBetweenActiveMin = 10;
	public int TimeBetweenActiveMax = 15;

	private float m_Time = 0;

	private float m_RndWait = 0;

	void Start(){
		// With int arguments Random.Range excludes the maximum, so 10 and 15 give a whole-second
		// wait of 10 to 14.
		m_RndWait = Random.Range(TimeBetweenActiveMin, TimeBetweenActiveMax);

		if(m_RndWait <= 0){
			Debug.LogError("m_RndWait is 0 in " + name);
		}

		unit = GetComponent<Unit>();
		
		unitType = GetComponent<Unit>().unitType;
	}

	void Update() {

		// Keeps a range tank's muzzle object following firePos each frame until ShootEffect
		// destroys it.
		if (unitType == UnitClassType.RangeTank && shootExpl != null)
		{
			shootExpl.transform.position = firePos.transform.position;
		}
		
		if(unit.factionId == Faction.Player){
			m_Time += Time.deltaTime;

			if(m_Time >= m_RndWait){
				m_RndWait = Random.Range(TimeBetweenActiveMin, TimeBetweenActiveMax);
				m_Time = 0;
				if(m_CanCallActiveIdle && unit.CaptureFlag == null)
					ActiveIdle();
			}
		}
	}

	float defaultBlendTime = 0.3f;
	bool m_CanCallActiveIdle = true;

	public override void Move(){
		m_CanCallActiveIdle = false;

		//Play scout's move effect
		if(unitType == UnitClassType.Airplane){
			// Both airplane calls set engine indices 0-1 and 2-3 to the Move and SmallMove
			// particle settings.
			ScoutEngine(unit.airplane.TimeMove, unit.airplane.SpeedMove, unit.airplane.SizeMove,   0, 2);
			ScoutEngine(unit.airplane.TimeSmallMove, unit.airplane.SpeedSmallMove, unit.airplane.SizeSmallMove,   2, 4);
		}

		//Play sound move unit (-1: this ground type has no move sound)
		if(GetSoundMoveType() >= 0)
			Effects.Instance.PlaySound(Effects.Instance.MoveUnit, GetSoundMoveType());
		
		//Play sound support
		if(unitType == UnitClassType.Support) {
			// Random.Range(0, 50) yields 0 to 49, so 31 to 49 plays the heal sound: 19 in 50, or
			// 38% of moves.
			var ind = Random.Range(0, 50);
			if (ind > 30)
			Effects.Instance.PlayHealRandomSound();
		}

		//play move anim
		animation.CrossFade("move", defaultBlendTime, PlayMode.StopAll);
	}

	//call when unit pass
	public override void EndMoving(){
		//Play scout's stop effect
		if(unitType == UnitClassType.Airplane){
			ScoutEngine(unit.airplane.TimeStop, unit.airplane.SpeedStop, unit.airplane.SizeStop,   0, 2);
			ScoutEngine(unit.airplane.TimeSmallStop, unit.airplane.SpeedSmallStop, unit.airplane.SizeSmallStop,   2, 4);
		}

		//play passive_idle anim
		animation.CrossFade("passive_idle", defaultBlendTime, PlayMode.StopAll);
		ResetActiveIdle();
	}
	
	/// <summary>
	/// Plays the shoot anim.
	/// </summary>
	public override void Shoot(){
		m_CanCallActiveIdle = false;
	
		// fix for range tank & Freezer
		if (unitType != UnitClassType.RangeTank && unitType != UnitClassType.LaserTuret)
		{
			animation.CrossFade("shoot", defaultBlendTime, PlayMode.StopAll);
			animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);
		}
		
		// play effect
		if(shootExp != null)
			StartCoroutine(ShootEffect());
	}

	public override void Hit(){
		m_CanCallActiveIdle = false;

		// Starts the hit clip half a second in.
		animation["hit"].time = 0.5f;

		animation.CrossFade("hit", defaultBlendTime, PlayMode.StopAll);
		animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);

		// Hit blocks and then re-enables active idle, so its net effect is a restart of the idle
		// timer.
		ResetActiveIdle();
	}

	public override void Death()
	{
		// Random.Range(0, 2) picks 0 or 1, so only the first two explosion effects and destroy
		// sounds are used; the explosion lives for its particle system's duration.
		GameObject explosion = Instantiate(EffectDemage.Instance.explosionEffects[Random.Range(0, 2)], unit.Model.bounds.center, Quaternion.identity) as GameObject;
		Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, 2));
		
		Destroy(explosion, explosion.GetComponent<ParticleSystem>().duration);
	}

	public override void GotPowerup(){

		animation.CrossFade("got_powerup", defaultBlendTime, PlayMode.StopAll);
		animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);
	}

	

	private void ScoutEngine(float time, float speed, float size, int start, int end){
		for(int i = start; i < end; i++){
			unit.airplane.engines[i].startLifetime = time;
			unit.airplane.engines[i].startSpeed = speed;
			unit.airplane.engines[i].startSize = size;
		}
	}

	/// <summary>
	/// Returns the sound index for Effects.Instance.MoveUnit: ground melee tanks and transports 1,
	/// ground fighters 2, ground artillery 3, any flyer 0, and -1 for anything else, which Move
	/// treats as silent.
	/// </summary>
	private int GetSoundMoveType(){
		if(unit.MoveType == UnitMoveType.Ground){
			switch(unit.unitType){
				case UnitClassType.MeleeTank:
				case UnitClassType.Transport:
				return 1;
				case UnitClassType.Fighter:
				return 2;
				case UnitClassType.Arta:
				return 3;
			}
		}else if(unit.MoveType == UnitMoveType.Fly){
			return 0;
		}
		
		return -1;
	}

	public override void ActiveIdle()
	{
		// The active clip is optional, but passive_idle is still queued so the unit returns to it.
		if(animation["active_idle"] != null)
			animation.CrossFade("active_idle", defaultBlendTime, PlayMode.StopAll);
		
		animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);
	}

	public override void ResetActiveIdle()
	{
		m_CanCallActiveIdle = true;
		m_Time = 0;
	}

	public override IEnumerator ShootEffect(){

			// Waits a fraction of the shoot clip: a 1.2 s clip with shootFrame 3 spawns the effect
			// after 0.4 s.
			yield return new WaitForSeconds(animation["shoot"].length / shootFrame);
			Vector3 explPos = new Vector3(firePos.transform.position.x,
										  firePos.transform.position.y,
										  firePos.transform.position.z);

			
			if(unitType == UnitClassType.Airplane || unitType == UnitClassType.GunTuret)
			{
				List<GameObject> shootExplScout = new List<GameObject>();
				
				shootExplScout.Add(Instantiate(shootExp, explPos, transform.rotation) as GameObject);
				
				unit.BulletEffect();
				Effects.Instance.PlaySound(Effects.Instance.Airplane, unit.level);
			
				yield return new WaitForSeconds(unit.airplane.bulletShootTime);
				
				// One muzzle object before the loop plus bulletCount more: with 6 bullets and 0.2
				// s spacing that is 7 objects over 1.4 s, all destroyed together afterwards.
				for(int i=0; i<unit.airplane.bulletCount; i++)
				{
					shootExplScout.Add(Instantiate(shootExp, explPos, transform.rotation) as GameObject);
					yield return new WaitForSeconds(unit.airplane.bulletShootTime);
				}
				
				for(int i=0; i<shootExplScout.Count; i++)
				{
					Destroy(shootExplScout[i]);
				}
				shootExplScout.Clear();
			}
			else if(unitType == UnitClassType.Fighter){

				// fighterPath is stored on the Fighter component so it can be destroyed after
				// timeAfterShootDestroyPath.
				unit.fighter.fighterPath = Instantiate(unit.fighter.fighterL, explPos, transform.rotation) as GameObject;
				yield return new WaitForSeconds(unit.fighter.timeBeforeShoot);

				shootExpl =Instantiate(shootExp, explPos, transform.rotation) as GameObject;
				Effects.Instance.PlaySound(Effects.Instance.Fighter, unit.level);
				unit.BulletEffect();
				yield return new WaitForSeconds(unit.fighter.timeAfterShootDestroyPath);

				Destroy(unit.fighter.fighterPath);
				yield return new WaitForSeconds(unit.fighter.timeAfterShootDestroyMuzzle);
		
				Destroy(shootExpl);
				
			}else if(unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret){
				
				shootExpl = Instantiate(shootExp, explPos, transform.rotation) as GameObject;
				
				// added fix for freezer animation
				animation.CrossFade("shoot", defaultBlendTime);
				animation.CrossFadeQueued("passive_idle", defaultBlendTime, QueueMode.CompleteOthers);
			
				Effects.Instance.PlaySound(Effects.Instance.Range, unit.level);
				
				yield return new WaitForSeconds(unit.range.timeBeforeShoot);
				
				unit.BulletEffect();
				
				yield return new WaitForSeconds(unit.range.timeBeforeDestroyMuzzle);
				
				Destroy(shootExpl);
			}else if(unitType == UnitClassType.MeleeTank){
	
				shootExpl = Instantiate(shootExp, explPos, transform.rotation) as GameObject;
				// Tilts the muzzle to 45 and 90 degrees on x and z while keeping the spawned y
				// rotation.
				shootExpl.transform.eulerAngles = new Vector3(45, shootExpl.transform.eulerAngles.y, 90);
				
				unit.BulletEffect();
				Effects.Instance.PlaySound(Effects.Instance.Heavy, unit.level);
				yield return new WaitForSeconds(unit.heavy.timeBeforeDestroyMuzzle);
				
				Destroy(shootExpl);
			}else{
				// Default branch: Art sound 0 at firing, sound 2 after 0.3 s, and the muzzle
				// object removed after 0.5 s in total.
				Effects.Instance.PlaySound(Effects.Instance.Art, 0);
				
				shootExpl = Instantiate(shootExp, explPos, transform.rotation) as GameObject;
				
				unit.BulletEffect();
				
				yield return new WaitForSeconds(0.3f);
				
				Effects.Instance.PlaySound(Effects.Instance.Art, 2);
				
				yield return new WaitForSeconds(0.2f);
				
				Destroy(shootExpl);
			}
			ResetActiveIdle();
	}
}
}
