/*
 * Unit variant whose finished shots can set the target on fire, with FireChance read as a
 * percentage.
 */
using System;
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class LightUnit : Unit
    {
        public float FireChance;

        protected override void OnShootEnd()
        {
            base.OnShootEnd();

            // The integer Random.Range excludes 101, so rolls run from 1 to 100, and a FireChance
            // of 25 passes on 25 of them; targets that are dead or already burning are skipped.
            if (shootTarget_ != null && !shootTarget_.IsDead && !shootTarget_.OnFire && FireChance > 0 && UnityEngine.Random.Range(1, 101) <= FireChance)
            {
                shootTarget_.GetFire();
            }
        }
    }
}
