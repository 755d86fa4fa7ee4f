/*
 * Singleton that places bonus pickups on map cells and chooses their hidden contents. At Start it
 * creates one bonus for each configured SpawnController, while Spawn creates one at a given cell
 * with a new controller. Both instantiate a prefab from Bonuses by type index and raise it above
 * the cell. They then link it with its controller and register it in BonusObjects, BonusObjCount
 * and the map's misc layer; RemoveBonusObject undoes that registration. GetRandomBonus draws
 * contents weighted by DropChance, and Armageddon shakes the camera and spawns effects at random
 * cells.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using melritec.unity;

namespace melritec.unity.cosmo
{
    public class BonusManager : BaseBonusManager
    {
        private const float armageddonLength = 3.0f;
        private const float heightCorrection = 0.8f;
        private const int maxPositiveBonusIndex = 4;

        /// <summary>
        /// Assigned in Awake, so the most recently awakened manager wins.
        /// </summary>
        public static BonusManager Instance = null;

        public List<SpawnController> SpawnControl = null;

        public bool isAtentionNegativeOnly = false;

        public BonusInfo[] Types;

        public Bonus[] Bonuses;

        /// <summary>
        /// Static, and recreated with capacity 2 in every Awake.
        /// </summary>
        public static List<Bonus> BonusObjects;

        // Effects
        public GameObject ArmageddonEffect;

        protected override void Awake()
        {
            base.Awake();

            BonusObjects = new List<Bonus>(2);
            Instance = this;
        }

        private void Start()
        {
            
			if(SpawnControl != null) {
                for (int index = 0; index < SpawnControl.Count; ++index)
                {
                    ControllerSpawn(SpawnControl[index]);
                    
                }
            }
            else
            {
                Debug.LogError("SpawnControl is null");
            }
        }

        public void ControllerSpawn(SpawnController spawn)
        {
            // A null controller or Type Max picks a random prefab in [0, Bonuses.Length). Any
            // other type is used directly as the array index, so Bonuses must be ordered like
            // BonusInfoType.
            int index = 0;
            // создаем бонусы соответствующего типа с соответсвующим содержимым
            if (spawn == null || spawn.Type == BonusInfoType.Max)
                index = Random.Range(0, Bonuses.Length);
            else
                index = (int)(spawn.Type);

            Bonus bonus = Instantiate(Bonuses[index], Vector3.zero, Bonuses[index].transform.rotation) as Bonus;

            //Set Position
			
            bonus.MapPosition = GeneratePosition();
            Vector3 pos = MapManager.Instance.GetPositionByCellIndex(bonus.MapPosition);
            //height correction
            pos.y += heightCorrection;
            bonus.transform.position = pos;
			
            //Gen random type
            bonus.HideBonus = GetRandomBonus(Bonuses[index].BonusType);
            
            bonus.Spawn = spawn;
            // A null controller leaves the bonus without a back-reference from any controller.
            if (spawn != null)
                spawn.ControlledBonus = bonus; // задает ссылку на бонус, регулируемый контроллером

            //add BonusObj
            AddBonusObject(bonus);
        }

        public Bonus Spawn(Point mapPos, BonusInfoType bonusType, BonusInfoParam hideBonus)
        {
            SpawnController cntrl = new SpawnController();
            // Each call appends a new controller, so SpawnControl grows with every runtime spawn.
            SpawnControl.Add(cntrl);


            Bonus bonus = Instantiate(Bonuses[(int)bonusType], Vector3.zero, Bonuses[(int)bonusType].transform.rotation) as Bonus;

            //Set Position
            bonus.MapPosition = mapPos;
            Vector3 pos = MapManager.Instance.GetPositionByCellIndex(bonus.MapPosition);
            //height correction
            pos.y += heightCorrection;
            bonus.transform.position = pos;

            //Set bonus type
            bonus.HideBonus = hideBonus != BonusInfoParam.Max ? hideBonus : GetRandomBonus(bonusType);

            bonus.Spawn = cntrl;
            cntrl.Type = bonusType;
            cntrl.ControlledBonus = bonus; // задает ссылку на бонус, регулируемый контроллером

            //add BonusObj
            AddBonusObject(bonus);

            return bonus;
        }

        /// <summary>
        /// Reverses AddBonusObject: lowers the count, drops the bonus from the list and clears the
        /// misc mark on its cell.
        /// </summary>
        public void RemoveBonusObject(Bonus bonusObj)
        {
            --BonusObjCount;

            BonusObjects.Remove(bonusObj);
            MapManager.Instance.SetMiscBusy(bonusObj.MapPosition, MiscType.None);

        }

        private void AddBonusObject(Bonus bonusObj)
        {
            BonusObjects.Add(bonusObj);
            ++BonusObjCount;

            MapManager.Instance.SetMiscBusy(bonusObj.MapPosition, MiscType.Bonus);
        }

        /// <summary>
        /// Atention bonuses are negative when isAtentionNegativeOnly is set, otherwise positive or
        /// negative with equal odds; other bonuses are positive. The draw sums DropChance over
        /// Types of that sign and walks the cumulative sums. For example, with weights 10, 30 and
        /// 60 (total 100), dropNumber 35 passes 10 and falls below 40, so the second type is
        /// picked. If every matching weight is zero, nothing matches and the exception is thrown.
        /// </summary>
        private BonusInfoParam GetRandomBonus(BonusInfoType bonusObjType)
        {
            //если бонус просто всплывающий текст, то логика немного отличается, концепция "новичка" предполагает выдержанность на нет
            //однако в редких случаях это может быть и + и -
            bool isPositive;
            if (bonusObjType == BonusInfoType.Atention)
            {
                if (isAtentionNegativeOnly)
                    isPositive = false;
                else
                {
                    // Random.Range with ints excludes the upper bound, so this yields 0 or 1.
                    isPositive = Random.Range(0, 2) > 0 ? true : false;
                }
            }
            else
                isPositive = true;

            // count fulldrop chance with all possible cases
            int fullDropChance = 0;
            for (int i = 0; i < Types.Length; ++i)
            {
                if(Types[i].isPositive == isPositive) 
                    fullDropChance += (Types[i].DropChance);
            }

            int dropNumber = Random.Range(0, fullDropChance); 

            int dropChanceCount = 0;
            for (int i = 0; i < Types.Length; ++i)
            {
                if (Types[i].isPositive != isPositive)
                    continue;
                dropChanceCount += Types[i].DropChance;
                if (dropNumber < dropChanceCount)
                {
                    return Types[i].Type;
                }

            }

            throw new UnityException("Random Bonus index error");
        }

        public void Armageddon()
        {
            // The added Shake component is removed after 3.5 s.
            Shake shake = Camera.main.gameObject.AddComponent<Shake>();
            shake.shake = 3.5f;
            Destroy(shake, 3.5f);

            // Integer range, so between 7 and 14 effects.
            int count = Random.Range(7, 15);

            //create armageddon effect
            for (int i = 0; i < count; ++i)
            {
                Point mapPos = GeneratePosition();
                StartCoroutine(CreateObjWithRndDelay(mapPos));
            }
        }

        /// <summary>
        /// Returns the first entry in Types with that parameter, or null if none matches.
        /// </summary>
        public static GameObject GetObjectHasType(BonusInfoParam type)
        {
            foreach (BonusInfo info in Instance.Types)
            {
                if (info.Type == type)
                    return info.gameObject;
            }

            return null;
        }

        /// <summary>
        /// Each effect waits a random 0 to 3 s, tries to vibrate the device and is removed 4 s
        /// after it appears.
        /// </summary>
        private IEnumerator CreateObjWithRndDelay(Point pt)
        {
            yield return new WaitForSeconds(Random.Range(0.0f, armageddonLength));
            OptionsWindows.TryVibrate();
            GameObject Obj = Instantiate(ArmageddonEffect, MapManager.Instance.GetPositionByCellIndex(pt), Quaternion.identity) as GameObject;
            Destroy(Obj, 4.0f);
        }
    }
}
