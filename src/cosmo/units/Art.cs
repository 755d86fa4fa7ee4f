/*
 * Holds tuning values for artillery rocket shots: rocket count bounds, flight and destroy timings,
 * climb speed, and angle and radius ranges.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo.units
{
public class Art : MonoBehaviour {
	public int minRocketShoot;
	public int maxRocketShoot;
	/// <summary>
	/// NonSerialized keeps rocketShoot and artList out of the saved component, so both start from
	/// their code defaults.
	/// </summary>
	[System.NonSerialized]
	public int rocketShoot;
	public float SOME_FIELD=23.5f;	
	
	public float deltaFlyTime = 2.0f;
	public float deltaRocketDestroy = 0.5f;
	public float deltaRocketDisable = 0.3f;
	
	public float deltaMinusFlyTime = 0.7f;
	
	public float upSpeed = 0.7f;
	public float deltaUpSpeed = 0.025f;
	
	public float deltaAngle = 15;
	
	public float deltaRadius = 0.12f;
	
	public float minRaius = 0.10f, maxRadius = 0.2f;
	public float minAngle = 10, maxAngle = 25;
	
	[System.NonSerialized]
	public List<GameObject> artList = new List<GameObject>();
}
}
