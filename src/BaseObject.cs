/*
 * Base for objects on the map. It holds each object's grid position and faction, its movement,
 * shooting and obstacle kinds, a death event that fires once, and a fire effect that damages the
 * object each round while it burns.
 */
namespace melritec.unity {
    using UnityEngine;

    public abstract class BaseObject : MonoBehaviour {
        // object type
        [System.NonSerialized]
        public ObjectType objType;

        public Point MapPosition = Point.Unspecified;
        public Faction factionId = Faction.AI;

        // possibilities
        public UnitMoveType MoveType;
        public UnitShootType ShootType;
        public ObstacleType ObstacleKind;

        public delegate void DeathDelegate();
        public event DeathDelegate onDeath;

        protected GameObject m_OnFireObj;

        public bool OnFire { get { return m_OnFireObj != null; } }

        public SkinnedMeshRenderer Model;

        protected float healthYOffset;
        protected float healthZOffset;

        /// <summary>
        /// Runs after Unity deserializes the component, so any MoveType, ShootType or ObstacleKind
        /// set in the Inspector is overwritten with None.
        /// </summary>
        private void Awake() {
            objType = ObjectType.Unknown;
            MoveType = UnitMoveType.None;
            ShootType = UnitShootType.None;
            ObstacleKind = ObstacleType.None;
        }

        protected BaseObject() {
        }

        public void RiseOnDeath() {
            if (onDeath != null) {
                onDeath();
                // Clearing the subscribers makes the event fire at most once; later calls do
                // nothing.
                onDeath = null;
            }
        }

        public virtual void Select(bool state) {
        }

        // --- temp health --- //

        public virtual bool LockUnit {
            get { return false; }
            set { }
        }

        public bool IsEnemy {
            // Every faction other than User counts as an enemy, including AI.
            get { return factionId != Faction.User; }
        }

        public virtual bool IsDead {
            get { return false; }
        }

        public virtual void TakeDamage(int damage) {
        }

        public virtual void GetFire() {
            if (m_OnFireObj == null) {
                m_OnFireObj = Instantiate(PrefabsLibrary.Instance.FireEffect, transform.position, Quaternion.identity) as GameObject;
                m_OnFireObj.transform.parent = transform;
            }
        }

        public virtual void SniffOut() {
            if (m_OnFireObj != null) {
                // Unity destroys the object at the end of the frame. After that, m_OnFireObj
                // compares equal to null, so OnFire turns false and GetFire can spawn a new
                // effect.
                Destroy(m_OnFireObj);
            }
        }

        public virtual void StartNextRound() {
            if (!IsDead && OnFire) {
                // Integer Random.Range(-1, 1) returns -1 or 0, so burning costs 4 or 5 damage each
                // round.
                TakeDamage(5 + Random.Range(-1, 1));
            }
        }

        protected virtual void DestroyTarget() {
            if (OnFire) {
                SniffOut();
            }
        }
    }
}
