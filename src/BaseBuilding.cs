/*
 * Gives a map building health, delayed damage, death handling and a floating health bar placed
 * over its model. Awake copies the configured health into curHealth and searches the child
 * hierarchy for a renderer, which UpdateHealthBarPos later uses to place the bar. Damage goes
 * through TakeDamage, which starts a coroutine that waits the projectile's flight time, applies a
 * randomised amount, calls OnDeath at zero and refreshes the bar. Static helpers check whether
 * any, or all, buildings in a list are still standing, skipping null entries.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity
{
    public partial class BaseBuilding : BaseObject
    {
        /// <summary>
        /// Maximum health. Awake copies it into curHealth, and the health bar shows curHealth
        /// against it.
        /// </summary>
        public int health = 200;

        [NonSerialized]
        public GameObject healthBar = null;

        protected HealthBarController healthController;
        protected int curHealth;

        protected Point[] occupiedPoints = null;

        protected MeshRenderer Model_ = null;

        public bool isHostage = false;
        public GameObject field;
        public bool radiostation;

        private void Awake()
        {
            objType = ObjectType.Building;
            curHealth = health;
            // Fills Model or Model_, which UpdateHealthBarPos reads. If no child has a renderer,
            // both stay null and the bar is placed from the world origin.
            FindMeshRenderer(transform);
        }

        public virtual void Start()
        {
            InitHealthBar();
        }

        /// <summary>
        /// Depth-first search for the first child carrying a MeshRenderer or SkinnedMeshRenderer;
        /// the search stops at the first child, or child of a child, that has either.
        /// </summary>
        protected void FindMeshRenderer(Transform trans)
        { 
            for (int i = 0; i < trans.childCount; i++)
            {
                Model_ = trans.GetChild(i).GetComponent<MeshRenderer>();
                Model = trans.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                if (Model != null || Model_ != null)
                    break;
                else if (trans.childCount > 0)
                {
                    FindMeshRenderer(trans.GetChild(i));
                    if (Model != null || Model_ != null)
                        break;
                }
            }
        }

        public Point[] MapPoints
        {
            get
            {
                return occupiedPoints;
            }
        }

        public int CurHealth
        {
            get
            {
                return curHealth;
            }
        }

        public override bool IsDead
        {
            get
            {
                // WaitFlyTime clamps curHealth at zero on a lethal hit, so a dead building reads
                // exactly 0 through CurHealth.
                return curHealth <= 0; 
            }
        }

        public HealthBarController HealthBarCntr
        {
            get { return healthController; }
        }
		
		/// <summary>
		/// Damage is applied after flyTime seconds, so a projectile can land first; a hit still in
		/// flight when the building dies is dropped when it lands.
		/// </summary>
		public void TakeDamage(int damage, float flyTime)
        {
            // Hits on a building that is already dead start no coroutine at all.
            if (IsDead)
                return;
            StartCoroutine(WaitFlyTime(damage, flyTime));
        }

        IEnumerator WaitFlyTime(int d, float flyTime)
        {
            // The spread is ten percent of the damage, truncated. For d = 45, disp = 4, and the
            // integer Random.Range(-4, 4) yields -4 to 3, so 41 to 48 is dealt. Below 10 damage
            // disp is 0 and the amount is exact.
            int disp = (int)(d * 0.1f);
            d += UnityEngine.Random.Range(-disp, disp);
            yield return new WaitForSeconds(flyTime);
            // Guarding here as well as in TakeDamage keeps OnDeath to a single call when several
            // hits overlap.
            if (IsDead)
                yield break;
            // The popup shows at most the remaining health: 30 damage on 12 health shows -12.
            ShowPopUpText("-" + Mathf.Min(d,curHealth), Color.red);
            curHealth -= d;
            if (curHealth <= 0)
            {
                curHealth = 0;
                OnDeath();
            }
            updateHealth();
            // Clears the shared unit block. BaseInputManager.Update ignores all input while
            // BaseUnit.block is set.
            BaseUnit.block = false;
        }

        public virtual void OnDeath()
        {
            DestroyTarget();
        }

        /// <summary>
        /// The explosion flag is not read here, so this overload behaves like OnDeath().
        /// </summary>
        public virtual void OnDeath(bool explEffect)
        {
            DestroyTarget();
        }

        public override void TakeDamage(int damage)
        {
            // Immediate damage still runs through the coroutine, with a zero wait, and still gets
            // the random spread.
            TakeDamage(damage, 0);
        }
		
        public void ShowHealthBar(bool state)
        {
            if(healthBar != null)
                healthBar.SetActive(state);
            // Position and value are refreshed only after activation, because both
            // UpdateHealthBarPos and updateHealth return early while the bar is inactive.
            if (state)
            {
                UpdateHealthBarPos();
                updateHealth();
            }
        }

        public void updateHealth()
        {
            // Nothing is updated while the bar is missing or hidden. ShowHealthBar(true) calls
            // this again when the bar is shown.
            if (healthBar == null || !healthBar.activeSelf) return;
            healthController.SetHealth(curHealth, health);
        }

        public void UpdateHealthBarPos()
        {
            if (healthBar == null || !healthBar.activeSelf) return;
            Vector3 pos = Vector3.zero;
            if (Model != null)
            {
                pos = Model.renderer.bounds.center;
            }
            else if (Model_ != null)
            {
                pos = Model_.renderer.bounds.center;
            }
            // Height is replaced by healthYOffset rather than added to the model's centre, and z
            // is shifted back by healthZOffset.
            pos.y = healthYOffset;
            pos.z -= healthZOffset;
            healthBar.transform.position = pos;
        }

        public void RestoreSavedState(int pHealth, int onFire)
        {
            // A saved health of zero or less replays twice the full health as damage, so the
            // spread of about 10 percent still kills; it runs through the delayed path and
            // triggers OnDeath.
            if (pHealth <= 0)
            {
                TakeDamage(2 * health);
            }
            else
            {
                curHealth = pHealth;
                if (onFire > 0)
                    GetFire();
            }
        }

        public static bool IsAnyBuildingsAlive(IList<BaseBuilding> buildings)
        {
            // Null entries are skipped, so an empty or all-null list returns false.
            foreach (BaseBuilding building in buildings)
            {
                if(building != null && !building.IsDead)
                    return true;
            }
            return false;
        }

        public static bool IsAllBuildingsAlive(IList<BaseBuilding> buildings)
        {
            // Null entries are ignored, so an empty or all-null list returns true.
            foreach (BaseBuilding building in buildings)
            {
                if (building != null && building.IsDead)
                    return false;
            }
            return true;
        }

    }
}
