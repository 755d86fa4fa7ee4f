/*
 * Timing values and the path prefab for a fighter shot; ShootEffect spawns fighterL into
 * fighterPath and waits these delays around the muzzle.
 */
using UnityEngine;

namespace melritec.unity.cosmo.units
{
using System;

public class Fighter : MonoBehaviour {
	

	
	public float deltaFlyTime;
	
	public float timeBeforeShoot = 0.4f;
	public float timeAfterShootDestroyPath = 0.1f;
	public float timeAfterShootDestroyMuzzle = 0.5f;
	
	public float deltaRocketDestroy = 0.4f;
	
	public GameObject fighterL;
	[NonSerialized]
	public GameObject fighterPath;
	
}
}
