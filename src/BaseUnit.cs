/*
 * Keeps a combat unit's configured stats, its current health and ammo, and its per-round move,
 * shoot and back-shot budgets, and turns the unit toward a shoot target. Awake snapshots the
 * configured stats and builds the bonus arrays, and Start adds a trigger collider and fills the
 * round budgets. Shoot stores the target, adds the end callback and raises the static block flag.
 * Update then rotates the unit toward the target each frame and starts getShooting once it is
 * aligned, while a non-null movePath drives updateMoving. The health bar and the respawn fade use
 * the Model found by FindMeshRenderer, and static helpers scan unit lists for survivors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace melritec.unity
{
    public partial class BaseUnit : BaseObject
    {
        public EndTaskEventHandler EndShoot;
        public EndTaskEventHandler EndMove;
        public BackShootKillHandler OnBackSootKill;

        public string unitName;

        public float noMoveRotationMinAngle = 10.0f;

        public float moveSpeed = 20.0f;

        /// <summary>
        /// Turn rate in degrees per frame toward the shoot target; updateRotation converts it to
        /// radians for RotateTowards, so the default 2 turns the unit 90 degrees in 45 frames.
        /// </summary>
        public float maxRadiansDelta = 2.0f;

        /// <summary>
        /// Passed to RotateTowards as the largest change in vector length per call, so
        /// moveDirection's length moves toward the length of the target offset.
        /// </summary>
        public float maxMagnitudeDelta = 10.0f;

        /// <summary>
        /// Full per-round budgets; RestoreRoundSettings copies them into the Left counters that
        /// CurMoveRadius and CurShootRadius expose.
        /// </summary>
        public int moveRadius;

        public int shootRadius;

        /// <summary>
        /// Maximum health: curHealth starts at it, AddHP caps at it, and the health bar receives it
        /// as the full value.
        /// </summary>
        public int health = 200;

        /// <summary>
        /// IsAnyTransportAlive counts a living unit with zero damage as transport.
        /// </summary>
        public int damage = 50;

        /// <summary>
        /// Full magazine; Awake and RestoreAmmo set curAmmo to it, and Shoot declines once curAmmo
        /// is 0 or less.
        /// </summary>
        public int ammo = 5;

        /// <summary>
        /// Backing value of LockUnit; assigning it directly skips the unselect step in the LockUnit
        /// setter, which InitLock goes through.
        /// </summary>
        public bool forceField;

        public GameObject[] goEnergyStations;

        public bool isCaptain;

        public bool isMustSurvive;

        public int nextUpgradeCost;

        public GameObject nextUpgradeUnit;

        public int level;

        public GameObject rocket;

        protected GameObject hitEf = null;

        protected GameObject shooted = null;

        /// <summary>
        /// Static, so every unit shares it: any Shoot call sets it and any unit's Start clears it.
        /// </summary>
        public static bool block = false;
        public static BaseUnit shootObj;
        /// <summary>
        /// Awake's snapshot in the order health, damage, shootRadius, moveRadius, ammo, followed by
        /// a 0 entry.
        /// </summary>
        protected int[] originalParams;
        protected int[] bonusParams;
        /// <summary>
        /// Per-parameter multipliers that Awake starts at 1, the neutral factor.
        /// </summary>
        protected float[] percentBonuses;
        protected int[] pickedBonus;

        public int unitStaticNum = -1;

        public bool BackShootFirst = false;

        public float rockSpeed = 0.001f;

        /// <summary>
        /// Back-shot allowance per round; RestoreRoundSettings copies it into backShootLeft.
        /// </summary>
        public int BackShootCount = 1;
        [HideInInspector]
        public int backShootLeft = 1;

        public GameObject healthBar;

        public bool endlessAmmo;
        protected int buyingBonusCount = 1;

        [NonSerialized]
        public HealthBarController healthController;

        /// <summary>
        /// While this is set, Update turns the unit toward this object every frame.
        /// </summary>
        protected BaseObject shootTarget;
        /// <summary>
        /// Non-null means the unit is moving: IsMoving reads it and Update calls updateMoving.
        /// </summary>
        protected Vector3[] movePath;
        protected int movePathStep;
        protected Vector3 moveDirection;

        protected int moveRadiusLeft;
        protected int shootRadiusLeft;

        protected int curHealth;
        protected int curAmmo;

        /// <summary>
        /// Multicast delegate: Shoot adds to it with +=, so callbacks from repeated Shoot calls
        /// accumulate on it.
        /// </summary>
        protected EndOfTaskDelegate mthShootEnd;
        protected EndOfTaskDelegate mthMoveEnd;
        protected EndOfTaskDelegate mthMoveStart;

        protected bool hitOnce;
        protected bool unitFlyOver;

        public delegate void EndOfTaskDelegate(BaseUnit unit, TaskType tt);
        public delegate void BackShootKillHandler();

        protected GameObject m_Flag;
        /// <summary>
        /// Set together with shootTarget; IsShooting stays true while either one is non-null.
        /// </summary>
        protected BaseObject shootTarget_;

        protected float wayBuildingHeight;
        protected float prevMoveDist;
        protected bool isBackShoot;
        protected float m_AdditiolalWait = 0;
        [HideInInspector]
        public bool buildingOnWay;

        public delegate bool EndTaskEventHandler(object sender);

        private float lx;
        private float ly;
        private float count;
        public static float flyTime;
        public static Vector3 targetPos;
        
        protected virtual void Awake()
        {
            objType = ObjectType.Unit;
            movePath = null;
            moveDirection = Constants.sUpDirection;

            // Current values start full; health and ammo serve as the maxima.
            curHealth = health;
            curAmmo = ammo;
            originalParams = new int[] { health, damage, shootRadius, moveRadius, ammo, 0 };
            bonusParams = new int[UnitParamCount] ;
            pickedBonus = new int[UnitParamCount] ;

            percentBonuses = new float[UnitParamCount];
            // Multipliers start at 1 so no percentage bonus applies, and picked counts start at 0.
            for (int i = 0; i < percentBonuses.Length; i++)
            {
                percentBonuses[i] = 1;
                pickedBonus[i] = 0;
            }

            // Model is needed later by the health bar, the respawn fade and UnitOnCamera.
            FindMeshRenderer(transform);
        }

        protected virtual void Start()
        {
            InitHealthBar();

			// Trigger sphere of radius 1.1 in local units; flying units centre it 0.1 below the
			// origin, all other units 0.5 above it.
			SphereCollider col = gameObject.AddComponent<SphereCollider>();
            col.isTrigger = true;
            col.radius = 1.1f;

            if (MoveType == UnitMoveType.Fly)
            {
                col.center = new Vector3(0.0f, -0.1f, 0.0f);
            }
            else
            {
                col.center = new Vector3(0.0f, 0.5f, 0.0f);
            }

            // Fills the round budgets, then clears the shared block flag for all units.
            RestoreRoundSettings();
            block = false;
        }

        protected virtual void Update()
        {
            // Movement is processed before rotation in the same frame.
            if (movePath != null)
            {
                updateMoving();
            }

            if (shootTarget != null)
            {
                updateRotation();
            }
        }

        /// <summary>
        /// Searches the children depth-first for the first SkinnedMeshRenderer; the root itself is
        /// not checked. Model is overwritten on each check, so it ends up null when no child has
        /// one. With root children A (no renderer, but a child B with one) and C (with one), B wins
        /// because A's subtree is searched before C.
        /// </summary>
        void FindMeshRenderer(Transform trans)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                Model = trans.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                if (Model != null)
                {
                    break;
                }
                else
                {
                    if (trans.GetChild(i).childCount > 0)
                    {
                        FindMeshRenderer(trans.GetChild(i));
                        if (Model != null)
                        {
                            break;
                        }
                    }
                 
                }
            }
            return;
        }

        public void RespawnEffect()
        {
            StartCoroutine(GetRespawnEffect());
        }

        /// <summary>
        /// Fades the material's _AdditiveCooficient from 1 toward 0 over about two seconds, e.g.
        /// 0.75 after half a second. It writes to sharedMaterial, so every renderer using that
        /// material fades along with this unit.
        /// </summary>
        System.Collections.IEnumerator GetRespawnEffect()
        {
            float elapsed = 0.0f;
            Model.sharedMaterial.SetFloat("_AdditiveCooficient", 1.0f);

            while (elapsed < 2.0f)
            {
                Model.sharedMaterial.SetFloat("_AdditiveCooficient", 1 - elapsed / 2.0f);
                elapsed += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
            yield break;
        }

        public void Shoot(BaseObject target, EndOfTaskDelegate shootEnd)
        {
            Shoot(target, shootEnd, false);
        }

        /// <summary>
        /// With no ammo, the callback runs at once as a finished Shoot task and no target or flag
        /// is set. Otherwise the turning and firing happen over later frames through Update.
        /// </summary>
        public virtual void Shoot(BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus)
        {
            if (curAmmo <= 0)
            {
                if (shootEnd != null)
                {
                    shootEnd(this, TaskType.Shoot);
                }
                return;
            }
            if (cameraFocus)
            {
                MoveCameraToUnit();
            }
            block = true;
            shootTarget = target;
            shootTarget_ = target;
            mthShootEnd += shootEnd;
        }

        /// <summary>
        /// Turns only in the horizontal plane. Height is dropped before the angle test. Once the
        /// unit is within 1 degree, the facing snaps exactly onto the target direction and
        /// getShooting is started; the rotation is applied last in either case.
        /// </summary>
        void updateRotation()
        {
            Vector3 targetDir = shootTarget.gameObject.transform.position - transform.position;

            moveDirection = Vector3.RotateTowards(
                new Vector3(moveDirection.x, 0.0f, moveDirection.z), 
                new Vector3(targetDir.x, 0.0f, targetDir.z),
                maxRadiansDelta * Mathf.Deg2Rad, 
                maxMagnitudeDelta
           );

            targetDir.y = 0f; 
            moveDirection.y = 0f;
            float angle = Vector3.Angle(moveDirection, targetDir);

            if (angle < 1.0f)
            {
                moveDirection = targetDir;
                StartCoroutine( getShooting());
            }
            transform.rotation = Quaternion.LookRotation(moveDirection);
        }

        /// <summary>
        /// The amount is handed to the WaitFlyTime coroutine; this override does not change
        /// curHealth itself.
        /// </summary>
        public override void TakeDamage(int demage)
        {
            StartCoroutine(WaitFlyTime(demage));
        }

        /// <summary>
        /// Invokes the move-end callbacks and then clears them, so each subscription fires for one
        /// move only.
        /// </summary>
        protected void mthMoveEndCall()
        {
            mthMoveEnd(this, TaskType.Move);
            mthMoveEnd = null;
        }

        /// <summary>
        /// Repositions the health bar every frame for the given number of seconds, so it follows
        /// the mesh for that span.
        /// </summary>
        protected System.Collections.IEnumerator TimeUpdateHealthBarPos(float time)
        {
            float t = 0.0f;
            while (t < time)
            {
                UpdateHealthBarPos();
                t += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }

        /// <summary>
        /// Reassigns forceField through LockUnit so that the setter's unselect step runs for
        /// non-enemy units.
        /// </summary>
        public void InitLock()
        {
            LockUnit = forceField;
        }

        // properties
        public int CurHealth
        {
            get { return curHealth; }
        }

        public int CurAmmo
        {
            get { return curAmmo; }
        }

        /// <summary>
        /// Zero or negative health counts as dead.
        /// </summary>
        public override bool IsDead
        {
            get { return curHealth <= 0; }
        }

        public Faction FactionId
        {
            get { return factionId; }
            set { factionId = value; }
        }

        public bool IsMoving
        {
            get { return movePath != null; }
        }

        public bool IsShooting
        {
            get { return shootTarget != null || shootTarget_ != null; }
        }

        public int CurMoveRadius
        {
            get
            {
                return moveRadiusLeft;
            }
            set
            {
                moveRadiusLeft = value;
            }
        }

        public int CurShootRadius
        {
            get {
                return shootRadiusLeft; 
            }
        }

        public override bool LockUnit
        {
            get
            {
                return forceField;
            }
            set
            {
                // Clearing the lock on a non-enemy unit first unselects it through the input
                // manager; enemy units, and setting the lock, skip this step.
                if (!IsEnemy && !value)
                {
                    BaseInputManager.BaseInstance.UnSelectUnit(this);
                }
                forceField = value;
            }
        }

        public bool IsMustSurvive
        {
            get
            {
                // A captain must always survive, whatever isMustSurvive says.
                return isCaptain || isMustSurvive;
            }
        }

        public bool isDefender
        {
            get;
            set;
        }

        public Vector3 MoveDirection
        {
            get
            {
                return moveDirection;
            }
        }

        /// <summary>
        /// Updates both the stored facing and the transform at once, without the gradual turn that
        /// updateRotation uses.
        /// </summary>
        public void SetMoveDirection(Vector3 dir)
        {
            moveDirection = dir;
            transform.rotation = Quaternion.LookRotation(dir);
        }

        public int BuyingBonusCount
        {
            get { return buyingBonusCount; }
            set { buyingBonusCount = value; }
        }

        public GameObject CaptureFlag
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }

        /// <summary>
        /// Refills the move, shoot and back-shot budgets from the configured values; health and
        /// ammo are not touched.
        /// </summary>
        public void RestoreRoundSettings()
        {
            moveRadiusLeft = moveRadius;
            shootRadiusLeft = shootRadius;
            backShootLeft = BackShootCount;
        }

        public void ShowHealthBar(bool state)
        {
            // The bar is activated before the refresh calls because both of them return early
            // while it is inactive.
            if (healthBar != null)
            {
                healthBar.SetActive(state);
            }

            if (state)
            {
                UpdateHealthBarPos();
                updateHealth();
            }
        }

        public virtual void updateHealth()
        {
            if (healthBar == null || Model == null || !healthBar.activeSelf)
            {
                return;
            }
            healthController.SetHealth(curHealth, health);
        }

        /// <summary>
        /// x follows the mesh bounds centre, y is replaced outright by healthYOffset, and z is
        /// pulled back by healthZOffset. Does nothing when no Model was found.
        /// </summary>
        public void UpdateHealthBarPos()
        {
            if (healthBar == null || Model == null || !healthBar.activeSelf)
            {
                return;
            }
            Vector3 pos = Model.renderer.bounds.center;
            pos.y = healthYOffset;
            pos.z -= healthZOffset;
            healthBar.transform.position = pos;
        }

        /// <summary>
        /// Raises health but never above the maximum, e.g. 180 + 50 with health 200 gives 200.
        /// Negative amounts are not floored at zero, so 30 - 50 leaves -20, which IsDead reads as
        /// dead.
        /// </summary>
        public void AddHP(int hp)
        {
            curHealth += hp;
            if (curHealth > health)
            {
                curHealth = health;
            }
            updateHealth();
        }

        public virtual void RestoreAmmo()
        {
            curAmmo = ammo;
        }

        public override void Select(bool state)
        {
        }

        /// <summary>
        /// Writes the saved health and ammo without clamping, and any isDefender value of 1 or more
        /// means true. A dead unit runs OnDeath and skips GetFire, so fire is restored only on
        /// living units.
        /// </summary>
        public void RestoreSavedState(int pHealth, int pAmmo, int isDefender, Vector3 pMoveDirection, int onFire)
        {
            curHealth = pHealth;
            curAmmo = pAmmo;
            this.isDefender = isDefender >= 1 ? true : false;
            SetMoveDirection(pMoveDirection);
            if (IsDead)
            {
                OnDeath();
            }
            else if (onFire > 0)
            {
                GetFire();
            }
        }

        /// <summary>
        /// Null entries are skipped; an empty or all-null list gives false.
        /// </summary>
        public static bool IsAnyUnitsAlive<T>(IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units)
            {
                if (unit != null)
                {
                    if (!unit.IsDead)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works like IsAnyUnitsAlive, but only living units with zero damage count.
        /// </summary>
        public static bool IsAnyTransportAlive<T>(IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units)
            {
                if (unit != null)
                {
                    if (!unit.IsDead && unit.damage == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null entries are ignored, so an empty or all-null list gives true.
        /// </summary>
        public static bool IsAllUnitsAlive<T>(IList<T> units) where T : BaseUnit
        {
            foreach (BaseUnit unit in units)
            {
                if (unit != null)
                {
                    if (unit.IsDead)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a temporary copy of the main camera with its field of view scaled by 0.68, e.g.
        /// from 60 to 40.8 degrees, so the unit must sit well inside the view to pass. The frustum
        /// planes are taken before the copy is destroyed, and the test uses the Model's world-space
        /// bounds.
        /// </summary>
        public bool UnitOnCamera()
        {
            var cameraObject = new GameObject();
            var narrowCamera = cameraObject.AddComponent<Camera>();
            narrowCamera.CopyFrom(Camera.main);
            narrowCamera.fieldOfView *= 0.68f;
            var planes = GeometryUtility.CalculateFrustumPlanes(narrowCamera);
            Destroy(cameraObject);
            return GeometryUtility.TestPlanesAABB(planes, Model.bounds);
        }

        /// <summary>
        /// Keeps the camera's height and places it over the unit, pulled back in z by height / 1.7,
        /// e.g. 10 units at height 17. BaseCameraManager.isMoving stays true for the length of the
        /// tween, and then ReleaseInput clears it.
        /// </summary>
        public void MoveCameraToUnit()
        {
            BaseCameraManager.isMoving = true;            
            float time = Camera.main.GetComponent<CameraManager>().cameraFocusSpeed;
            float distanceCameraToUnit = Camera.main.transform.position.y / 1.7f;

            Vector3 position = transform.position;
            position.y = Camera.main.transform.position.y;
            position.z -= distanceCameraToUnit;
            
	        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", time, "easetype", iTween.EaseType.linear));
	        StartCoroutine(ReleaseInput(time));
        }

        /// <summary>
        /// Unlike MoveCameraToUnit, this uses the given position as it is, height included.
        /// </summary>
        public void MoveCameraToPosition( Vector3 pos )
        {
            BaseCameraManager.isMoving = true;            
            float time = Camera.main.GetComponent<CameraManager>().cameraFocusSpeed;            
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", time, "easetype", iTween.EaseType.linear));
            StartCoroutine(ReleaseInput(time));
        }

        System.Collections.IEnumerator ReleaseInput(float afterTime)
        {
            yield return new WaitForSeconds(afterTime);
            BaseCameraManager.isMoving = false;
        }

        /// <summary>
        /// Raises OnBackSootKill when anything is subscribed to it.
        /// </summary>
        public void RiseOnBackshootKill()
        {
            if (OnBackSootKill != null)
                OnBackSootKill();
            else
                Debug.Log("1");
        }
    }
}
