/*
 * Shot timings; ShootEffect waits timeBeforeShoot before BulletEffect, then
 * timeBeforeDestroyMuzzle before removing the muzzle.
 */
using UnityEngine;

namespace melritec.unity.cosmo.units
{
public class Range : MonoBehaviour {
	
		public float deltaFlyTime = 1;
		
		public float deltaRocketDestroy = 1;
		
		public float timeBeforeShoot = 0.5f;
		public float timeBeforeDestroyMuzzle = 2f;
}
}
