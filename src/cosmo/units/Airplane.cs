/*
 * Holds particle settings an airplane unit uses for moving and stopping, plus its burst bullet
 * count and spacing, which the animation manager reads. Start collects the engine's particle
 * systems and applies the stop settings.
 */
using UnityEngine;

namespace melritec.unity.cosmo.units
{
public class Airplane : MonoBehaviour {
	
	public GameObject engine;
	
	public float TimeMove;
	public float SpeedMove;
	public float SizeMove;
	
	public float TimeSmallMove;
	public float SpeedSmallMove;
	public float SizeSmallMove;
	
	public float TimeStop;
	public float SpeedStop;
	public float SizeStop;
	
	public float TimeSmallStop;
	public float SpeedSmallStop;
	public float SizeSmallStop;
	
	[System.NonSerialized]
	public ParticleSystem[] engines;
	
	public float deltaFlyTime = 0.35f;
	
	public int bulletCount=6;
	public float bulletShootTime = 0.2f;
	
	// Use this for initialization
	void Start () {
		if(!engine.activeSelf)
		    return;
		
		engines = engine.GetComponentsInChildren<ParticleSystem>();
		
		// With exactly five systems the first three take the stop values and indices 3-4 the
		// small-stop values; otherwise 0-1 and 2-3, so at least four systems are needed.
		int stopEngineCount = 2;
		if(engines.Length == 5)stopEngineCount = 3;
		
		for(int i = 0; i < stopEngineCount; i++){
			engines[i].startLifetime = TimeStop;
			engines[i].startSpeed = SpeedStop;
			engines[i].startSize = SizeStop;
		}
		
		for(int i = stopEngineCount; i < stopEngineCount + 2; i++){
			engines[i].startLifetime = TimeSmallStop;
			engines[i].startSpeed = SpeedSmallStop;
			engines[i].startSize = SizeSmallStop;
		}
	}	
}
}
