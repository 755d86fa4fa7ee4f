/*
 * Runs the unit-selection screen before a mission. It builds a row of open and closed bar slots
 * and per-type stock counts copied from the current mission. The player adds Vehicles3D's selected
 * unit into the first free slot, removes it, upgrades it for money, and starts the mission once
 * every open slot is filled. Awake sizes parallel per-slot lists, and Start lays out cells and
 * stock labels and picks a tutorial. AddUnitToBar and RemoveUnitFormBar keep those lists, the
 * stock counts and the visibility of Add, Remove, Play and Upgrade in step, with static fields
 * carrying selection between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.cosmo.tutorial;
using melritec.unity.cosmo.achivements;
namespace melritec.unity.cosmo.chooseUnitsScene
{
    public class ChooseUnits : MonoBehaviour
    {
        /// <summary>
        /// Cleared in OnPlay together with Vehicles3D.Instance before the mission scene loads.
        /// </summary>
        public static ChooseUnits Instance;
        /// <summary>
        /// Bar slot currently highlighted by SelectBarUnit, or -1 when no highlight is shown.
        /// </summary>
        public static int selectionRamIndex;
        /// <summary>
        /// Unit last placed by AddUnitToBar, taken from Vehicles3D's selection; RemoveUnitFormBar
        /// uses its type to return one unit to stock.
        /// </summary>
        public static Unit selUnit;
        /// <summary>
        /// Bar slot that RemoveUnitFormBar clears; a negative value makes removal return false
        /// without changing anything.
        /// </summary>
        public static int selectedInBarUnit;
        #region PublicVariables
        public UIButtonClick ButtonBack;
        public UIButtonClick ButtonPlay;
        public UIButtonClick ButtonUpgrade;
        public UIButtonClick addB;
        public UIButtonClick removeB;
        public GameObject ButtonPlayNotActive;
        public GameObject ButtonUpgradeNotActive;
        public GameObject settingsPrefab;
        public GameObject prefabsLibraryPrefab;
        public GameObject AchivePrefab;
        public GameObject MainParentObj;
        public GameObject UnitCellPrefab;

        public GameObject SceneRootObj;
        public Camera AchivementCamera;

        public UnitPlace EmptyCellPrefab;
        public UnitPlace CaptainCellPrefab;
        public UnitPlace ClosedCellPrefab;

        public UILabel TotalMoneyLabel;
        public UILabel UpgradeCostLabel;
        public UILabel TitleLabel;
        public UILabel UnitNameLabel;
        public UILabel ButtonUpgradeLabel;
        public UILabel ButtonUpgradeLabelNotActive;
        public UILabel ButtonPlayLabel;
        public UILabel ButtonPlayLabelNotActive;
        /// <summary>
        /// One entry per open slot, created empty in Awake; a touch start selects the first
        /// non-null entry.
        /// </summary>
        public UnitsViewerUnit[] UnitCellsList;
        /// <summary>
        /// UnitsAreInBarList, UnitsIconsInCellsList and SelectedUnitsList are parallel per-slot
        /// lists of length m_UnitsCount holding the occupancy flag, the spawned icon and the placed
        /// unit.
        /// </summary>
        public List<bool> UnitsAreInBarList;

        /// <summary>
        /// Local positions of the open slot cells, filled in Start; icons are spawned at these
        /// points.
        /// </summary>
        public List<Vector3> EmptyUnitCellsPositions;
        public List<GameObject> UnitsIconsInCellsList;
        public List<Unit> SelectedUnitsList;
        public List<GameObject> UnitPlaceCellsList;
        public List<BoxCollider> UnitPrefabsCollidersList;
        public GameObject[] UnitsCellsSelectionList;
        /// <summary>
        /// Indexed by unit type, parallel with LibraryUnitsCount, Vehicles3D.UnitObjList and
        /// UnitPrefabsCollidersList.
        /// </summary>
        public UILabel[] UnitsPrefabsCountLabelList;
        #endregion

        UnitPlace m_UnitCell;
        UITexture m_UnitTexture;
        #region Full library variables
        private bool m_UnitAdded = false;
        /// <summary>
        /// Counts Back presses so the scene load is requested only once.
        /// </summary>
        private int m_TouchC = 0;
        #endregion

        #region For mission library
        /// <summary>
        /// Number of open bar slots for the current mission, read in Awake.
        /// </summary>
        private int m_UnitsCount;
        private int m_SelectedBarUnitIndex = 0;
        /// <summary>
        /// Total slots drawn, open and closed; slots from m_UnitsCount up to this count are shown
        /// as closed.
        /// </summary>
        private int m_MaxUnitsCount = 5;
        /// <summary>
        /// Per slot, the mission number shown on a closed cell; for example, with 3 open slots,
        /// cells 3 and 4 read 5 and 6. The last entry also limits the new-unit tutorial.
        /// </summary>
        private int[] m_CellsAreOpenedOnMissions = new int[5] {2, 3, 4, 5, 6};
        public delegate void AddUnitHandler(object sender);
        /// <summary>
        /// Raised after every AddUnitToBar call, whether or not a slot was filled.
        /// </summary>
        public event AddUnitHandler OnAddUnitToCell;
        /// <summary>
        /// Remaining stock per unit type on this screen; decremented on add and incremented on
        /// remove.
        /// </summary>
        private int[] m_LibraryUnitsCount;

        public bool UnitAdded
        {
            get { return m_UnitAdded; }
            set { m_UnitAdded = value; }
        }

        public int[] LibraryUnitsCount
        {
            get { return m_LibraryUnitsCount; }
            set { m_LibraryUnitsCount = value; }
        }
        #endregion

        /// <summary>
        /// Runs before Start, so the per-slot lists exist before cells are laid out and before any
        /// add.
        /// </summary>
        void Awake()
        {
            // Destroy old mission selection panel
            if (SelectMission.Instance != null)
                Destroy(SelectMission.Instance.MainParent);
            // End destroy old mission selectoin panel
            Utils.InitLog();
            Utils.createSingleton("GameSettingsGO", settingsPrefab);
            Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
            Utils.createSingleton("AchivePrefab", AchivePrefab);
            // Copies the mission's available counts into a new array, so decrements here leave
            // MissionsInfo.CurMission.awailable unchanged.
            LibraryUnitsCount = new int[MissionsInfo.CurMission.awailable.Length];
            MissionsInfo.CurMission.awailable.CopyTo(LibraryUnitsCount, 0);
            m_UnitsCount = MissionsInfo.CurMission.unitsCount;
            UnitCellsList = new UnitsViewerUnit[m_UnitsCount];

            EmptyUnitCellsPositions = new List<Vector3>();
            UnitPlaceCellsList = new List<GameObject>();

            UnitsAreInBarList = new List<bool>();
            // Each per-slot list is pre-filled to m_UnitsCount entries so slots can be assigned by
            // index instead of appended.
            for (int i = 0; i < m_UnitsCount; i++)
            {
                UnitsAreInBarList.Add(false);
            }

            UnitsIconsInCellsList = new List<GameObject>();
            for (int i = 0; i < m_UnitsCount; i++)
            {
                UnitsIconsInCellsList.Add(null);
            }

            SelectedUnitsList = new List<Unit>();
            for (int i = 0; i < m_UnitsCount; i++)
            {
                SelectedUnitsList.Add(null);
            }
        }

        void Start()
        {
            TitleLabel.text = LocalizationManager.GetText("ChooseUnitsTitle");

            ButtonUpgradeLabel.text = LocalizationManager.GetText("ChooseUnitsUpgrade");
            ButtonUpgradeLabelNotActive.text = LocalizationManager.GetText("ChooseUnitsUpgrade");
            ButtonPlayLabel.text = LocalizationManager.GetText("ChooseUnitsPlay");
            ButtonPlayLabelNotActive.text = LocalizationManager.GetText("ChooseUnitsPlay");
            UIButtonClick buttonAdd;
            UIButtonClick buttonRemove;
            UIButtonClick buttonUpgrade;

            // Add, Remove and Upgrade route to OnAdd, OnRemove and OnUpgrade; Play and Back route
            // to OnPlay and OnBack.
            buttonAdd = addB.GetComponent<UIButtonClick>();
            buttonAdd.AddCallback(OnAdd);

            buttonRemove = removeB.GetComponent<UIButtonClick>();
            buttonRemove.AddCallback(OnRemove);

            buttonUpgrade = ButtonUpgrade.GetComponent<UIButtonClick>();
            buttonUpgrade.AddCallback(OnUpgrade);

            ButtonPlay.AddCallback(OnPlay);

            ButtonBack.AddCallback(OnBack);

            // Play, Remove and Upgrade start hidden; only Add and the inactive placeholders show
            // until a unit is placed.
            ButtonPlay.gameObject.SetActive(false);
            removeB.gameObject.SetActive(false);
            ButtonUpgrade.gameObject.SetActive(false);
            ButtonUpgradeNotActive.gameObject.SetActive(true);
            TotalMoneyLabel.text = GameSettings.Instance.Money.ToString();

            // Cells sit on one row 175 units apart starting at x = -350, so five slots land at
            // -350, -175, 0, 175 and 350.
            Vector3 startPos = new Vector3(-350, -215, -10);
            float step = 175f;

            for (int i = 0; i < m_UnitsCount; i++)
            {
                // Slot 0 uses the captain prefab; AddUnitToBar shows the captain bonus only for
                // this slot.
                if (i == 0)
                {
                    m_UnitCell = Instantiate(CaptainCellPrefab) as UnitPlace;
                }
                else
                {
                    m_UnitCell = Instantiate(EmptyCellPrefab) as UnitPlace;
                }
                m_UnitCell.transform.parent = MainParentObj.gameObject.transform;
                m_UnitCell.transform.localScale = Vector3.one;
                m_UnitCell.transform.localPosition = new Vector3(startPos.x + step * i, startPos.y, startPos.z);
                // AddUnitToBar reuses these stored positions to place icons over each open cell.
                EmptyUnitCellsPositions.Add(m_UnitCell.transform.localPosition);
                UnitPlaceCellsList.Add(m_UnitCell.gameObject);
            }

            // Remaining slots up to m_MaxUnitsCount become closed cells labelled with the mission
            // that opens them; nothing is added to the per-slot lists for them.
            for (int i = m_UnitsCount; i < m_MaxUnitsCount; i++)
            {
                UnitPlace closedCell = Instantiate(ClosedCellPrefab) as UnitPlace;
                closedCell.transform.parent = MainParentObj.gameObject.transform;
                closedCell.transform.localScale = Vector3.one;
                closedCell.transform.localPosition = new Vector3(startPos.x + step * i, startPos.y, startPos.z);
                closedCell.OpenMission.text = LocalizationManager.GetText("CloseUnitOpenAt") + " " + m_CellsAreOpenedOnMissions[i];
            }

            // Max stands for no stocked unit found; it is replaced by the last type that has stock
            // and still carries a Blinking component.
            UnitClassType unitType = UnitClassType.Max;

            // Index i is the unit type, so the label, 3D object and collider lists must share
            // LibraryUnitsCount's order.
            for (int i = 0; i < LibraryUnitsCount.Length; i++)
            {
                UILabel label = UnitsPrefabsCountLabelList[i];
                label.text = LibraryUnitsCount[i].ToString();
                GameObject obj = Vehicles3D.Instance.UnitObjList[i];
                Blinking blink = obj.transform.GetComponentInChildren<Blinking>();
                // Types out of stock lose their label and collider, so they can't be picked, and
                // get a grayscale shader; stocked types get a lit shader. In both cases the
                // Blinking component is destroyed.
                if (label.text == "0")
                {
                    label.gameObject.SetActive(false);
                    UnitPrefabsCollidersList[i].gameObject.SetActive(false);
                    if (blink != null)
                    {
                        blink.renderer.material.shader = Shader.Find("Effect/Grayscale");
                        Destroy(blink);
                    }
                }
                else
                {
                    if (blink != null)
                    {
                        blink.renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
                        Destroy(blink);
                        unitType = (UnitClassType)i;
                    }
                }

                // Red marks zero stock; AddUnitToBar and RemoveUnitFormBar keep this colour in
                // step.
                if (LibraryUnitsCount[i] == 0)
                {
                    label.material.color = Color.red;
                }
                else
                {
                    label.material.color = Color.white;
                }
            }

            //check tutorial for select units
            if (Tutorial.Instance.isTutorialSelectUnitsPassed == false)
            {
                // At most one tutorial starts per visit: unit selection first, then upgrading from
                // the second mission on, then info on a new unit type before mission 6.
                Tutorial.Instance.StartTutorialSelectUnits();
            }
            else if (Tutorial.Instance.isTutorialUpgradeUnitsPassed == false && MissionsInfo.CurMissionIndex > 0)
            {
                Tutorial.Instance.StartTutorialUpgradeUnits();
            }
            else if (MissionsInfo.CurMissionIndex < m_CellsAreOpenedOnMissions[m_MaxUnitsCount - 1] && !Tutorial.Instance.IsTutorialShowUnitInfo(unitType))
            {
                // unitType is the type chosen in the stock loop; with no stocked type it is still
                // Max.
                Tutorial.Instance.ShowTutorialNewUnitInfo(unitType);
            }
        }

        /// <summary>
        /// Adds only while the Add button is visible. Add is hidden when the bar is full or the
        /// selected type has no stock.
        /// </summary>
        public void TryToAddUnitToBar(Unit unit, int index)
        {
            if (addB.gameObject.activeSelf)
                AddUnitToBar(unit, index);
        }

        /// <summary>
        /// Passes slot hint 0; the slot actually used is the first free one.
        /// </summary>
        public bool AddUnitToBar(Unit unit)
        {
            return AddUnitToBar(unit, 0);
        }

        /// <summary>
        /// Fills the lowest free slot; for example, with slots 0 and 2 filled, slot 1 gets the
        /// unit. The icon and stored unit come from Vehicles3D's selection, while stock and upgrade
        /// state are taken from the unit argument. Returns true and raises OnAddUnitToCell even
        /// when no slot is free.
        /// </summary>
        public bool AddUnitToBar(Unit unit, int index)
        {
            for (int i = 0; i < m_UnitsCount; i++)
            {
                if (UnitsAreInBarList[i] == false)
                {
                    selUnit = Vehicles3D.Instance.SelectedUnit;

                    GameObject icon = Instantiate(UnitCellPrefab, EmptyUnitCellsPositions[i], Quaternion.identity) as GameObject;
                    UITexture unitBG = icon.GetComponent<UITexture>();
                    // Each icon gets its own material copy, so setting its texture leaves the
                    // prefab and the other icons unchanged.
                    unitBG.material = new Material(Instantiate(UnitCellPrefab.GetComponent<UITexture>().material) as Material);
                    unitBG.material.mainTexture = PrefabsLibrary.Instance.GetUnitBG(selUnit.unitType);

                    icon.GetComponent<ChooseUnitCell>().barIndex = i;
                    icon.transform.parent = MainParentObj.transform;
                    icon.transform.localScale = new Vector3(84, 84, 1);
                    Vector3 pos = EmptyUnitCellsPositions[i];

                    // Moves the icon 25 units nearer on z than its cell (-10 becomes -35) so it
                    // draws in front.
                    icon.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 25);
                    UnitsAreInBarList[i] = true;
                    UnitsIconsInCellsList[i] = icon;
                    SelectedUnitsList[i] = selUnit;
                    Vehicles3D.Instance.OnUnitCellClick(selUnit, i);

                    // Once every open slot is filled, Play becomes available; this is the only
                    // place in this class that shows it.
                    if (!IsFreeSlots())
                    {
                        addB.gameObject.SetActive(false);
                        ButtonPlay.gameObject.SetActive(true);
                        ButtonPlayNotActive.gameObject.SetActive(false);
                    }

                    // Stock is indexed by unit.unitType; reaching zero turns the label red but
                    // leaves it shown.
                    LibraryUnitsCount[(int)unit.unitType] = LibraryUnitsCount[(int)unit.unitType] - 1;
                    UILabel label = UnitsPrefabsCountLabelList[(int)unit.unitType];

                    if (LibraryUnitsCount[(int)unit.unitType] == 0)
                    {
                        label.material.color = Color.red;
                    }
                    label.text = LibraryUnitsCount[(int)unit.unitType].ToString();

                    // Cost is 0 when the unit has no further upgrade, which keeps the Upgrade
                    // button hidden.
                    int removeMoney = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
                    // Upgrading is allowed when cost equals the money, as in CheckUnitUpgrade.
                    ButtonUpgrade.gameObject.SetActive((removeMoney != 0 && removeMoney <= GameSettings.Instance.Money));
                    if (ButtonUpgrade.gameObject.activeSelf)
                    {
                        ButtonUpgradeNotActive.gameObject.SetActive(false);
                    }
                    else
                    {
                        ButtonUpgradeNotActive.gameObject.SetActive(true);
                    }
                    // After an add, Remove is shown and Add hidden; SelectBarUnit later decides
                    // whether Add comes back.
                    removeB.gameObject.SetActive(true);
                    addB.gameObject.SetActive(false);
                    UnitAdded = true;
                    // The filled cell stops taking clicks; RemoveUnitFormBar re-enables its
                    // collider.
                    UnitPlaceCellsList[i].collider.enabled = false;
                    Vehicles3D.Instance.ShowCaptanBonus(i == 0);
                    // Level text comes from GameSettings.UnitLevelsArray indexed by unit.level;
                    // removal clears it.
                    UnitPlaceCellsList[i].GetComponent<UnitPlace>().LevelLabel.text = GameSettings.Instance.UnitLevelsArray[unit.level];

                    break;
                }
            }
            if (OnAddUnitToCell != null)
                OnAddUnitToCell(this);

            return true;
        }

        /// <summary>
        /// Undoes AddUnitToBar for slot selectedInBarUnit. It destroys the icon, frees the slot and
        /// returns one unit to the stock of selUnit's type. It then resets the buttons so Add shows
        /// and Play hides, since the bar now has a free slot.
        /// </summary>
        public bool RemoveUnitFormBar()
        {
            if (selectedInBarUnit < 0)
            {
                return false;
            }
            Vehicles3D.Instance.ShowCaptanBonus(false);
            Vehicles3D.Instance.ReturnRotation(Vehicles3D.Instance.SelectedUnit);
            Destroy(UnitsIconsInCellsList[selectedInBarUnit]);
            UnitsAreInBarList[selectedInBarUnit] = false;
            SelectedUnitsList[selectedInBarUnit] = null;
            UnitPlaceCellsList[selectedInBarUnit].collider.enabled = true;
            LibraryUnitsCount[(int)selUnit.unitType] = LibraryUnitsCount[(int)selUnit.unitType] + 1;
            UILabel label = UnitsPrefabsCountLabelList[(int)selUnit.unitType];
            // Stock is at least 1 after the increment, so the label goes back to white.
            label.material.color = Color.white;
            label.text = LibraryUnitsCount[(int)selUnit.unitType].ToString();
            addB.gameObject.SetActive(true);
            ButtonPlay.gameObject.SetActive(false);
            ButtonPlayNotActive.gameObject.SetActive(true);
            removeB.gameObject.SetActive(false);

            ButtonUpgrade.gameObject.SetActive(false);
            ButtonUpgradeNotActive.gameObject.SetActive(true);
            // Clears the highlight and Vehicles3D's selection, then rechecks Add against the stock
            // of whatever unit Vehicles3D then has selected, or type 0's stock if none.
            SelectBarUnit(-1, true);
            Vehicles3D.SelectedUnitIndex = 0;
            UnitPlaceCellsList[selectedInBarUnit].GetComponent<UnitPlace>().LevelLabel.text = string.Empty;
            return true;
        }

        /// <summary>
        /// With state true and a valid index, highlights only that slot and swaps Add for Remove;
        /// otherwise clears every highlight and hides Remove. State true with -1 also clears
        /// Vehicles3D's selection. Finally, Add is hidden when the selected type (type 0 if none)
        /// has no stock, and otherwise shown while a slot is free, which can re-show Add after the
        /// first branch hid it.
        /// </summary>
        public void SelectBarUnit(int barIndex, bool state)
        {
            if (state && barIndex >= 0)
            {
                // Loops over all m_MaxUnitsCount highlights, closed slots included, so
                // UnitsCellsSelectionList needs that many entries.
                for (int i = 0; i < m_MaxUnitsCount; i++)
                {
                    UnitsCellsSelectionList[i].gameObject.SetActive(false);
                }

                UnitsCellsSelectionList[barIndex].gameObject.SetActive(true);
                selectionRamIndex = barIndex;

                removeB.gameObject.SetActive(true);
                addB.gameObject.SetActive(false);
            }
            else
            {
                for (int i = 0; i < m_MaxUnitsCount; i++)
                {
                    UnitsCellsSelectionList[i].gameObject.SetActive(false);
                }
                removeB.gameObject.SetActive(false);
                selectionRamIndex = -1;
            }

            if (state && barIndex == -1)
            {
                Vehicles3D.Instance.SelectedUnit = null;
                Vehicles3D.Instance.SelectUnit();
            }

            if (LibraryUnitsCount[Vehicles3D.Instance.SelectedUnit == null ? 0 : (int)Vehicles3D.Instance.SelectedUnit.unitType] == 0)
            {
                addB.gameObject.SetActive(false);
            }
            else if (IsFreeSlots())
            {
                addB.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Refreshes the cost and money labels. Upgrade shows only when a next upgrade exists,
        /// costs more than 0 and is affordable; for example, cost 300 with 300 money shows it, and
        /// with 299 it stays hidden.
        /// </summary>
        public void CheckUnitUpgrade(Unit unit)
        {
            int removeMoney = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
            UpgradeCostLabel.text = removeMoney.ToString();
            TotalMoneyLabel.text = GameSettings.Instance.Money.ToString();
            ButtonUpgrade.gameObject.SetActive((removeMoney != 0 && removeMoney <= GameSettings.Instance.Money && unit.nextUpgradeCost > 0));
            if (ButtonUpgrade.gameObject.activeSelf)
            {
                ButtonUpgradeNotActive.gameObject.SetActive(false);
            }
            else
            {
                ButtonUpgradeNotActive.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Counts occupied slots; for example, 2 of 3 filled gives 2 &lt; 3, so the result is true.
        /// Returns false when every open slot is filled, and also when m_UnitsCount is 0.
        /// </summary>
        public bool IsFreeSlots()
        {
            int count = 0;
            for (int i = 0; i < m_UnitsCount; i++)
            {
                if (UnitsAreInBarList[i])
                {
                    count++;
                }
            }
            return (count < m_UnitsCount);
        }

        #region Controls

        /// <summary>
        /// Only mode 1 (touch began) acts: it selects the first non-null UnitCellsList entry,
        /// highlights its slot, selects its type in Vehicles3D and hides Add. Modes 0 and 2 do
        /// nothing.
        /// </summary>
        private void updateInputClick(int pMode, Vector3 mousePos)
        {
            switch (pMode)
            {
                case 0:
                    break;
                case 1:
                    for (int i = 0; i < UnitCellsList.Length; i++)
                    {
                        if (UnitCellsList[i] != null)
                        {
                            SelectBarUnit(i, true);
                            Vehicles3D.Instance.SelectUnit(UnitCellsList[i].unit.unitType);
                            // Index of the selected 3D object in UnitObjList, or -1 if it is
                            // absent.
                            Vehicles3D.SelectedUnitIndex = Vehicles3D.Instance.UnitObjList.IndexOf(Vehicles3D.Instance.SelectedUnit.gameObject);
                            addB.gameObject.SetActive(false);
                            break;
                        }
                    }
                    break;
                case 2:
                    break;
            }
        }

        /// <summary>
        /// Handles single-finger touches only; two or more fingers are ignored.
        /// </summary>
        void updateControls()
        {
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    updateInputClick(1, Input.touches[0].position);
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    updateInputClick(0, Input.touches[0].position);
                }
                else if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    updateInputClick(2, Input.touches[0].position);
                }
            }
        }
        #endregion

        void Update()
        {
            updateControls();
            // On Android the Escape key (the device back key) acts as the Back button.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    OnBack();
                }
            }

        }

        /// <summary>
        /// m_TouchC stays 1 after the first call, so repeated Back presses during loading don't
        /// request the scene again.
        /// </summary>
        void OnBack()
        {
            if (m_TouchC == 0)
            {
                m_TouchC++;
                GameSettings.Instance.ChooseUnitsBackSelect = true;
                Application.LoadLevel("SelectMission");
            }
        }

        /// <summary>
        /// Copies the placed unit types into SceneManager.selfUnitsType by slot. This class shows
        /// Play only when every slot is filled, so each SelectedUnitsList entry is set here. Both
        /// singletons are cleared before the mission scene loads; LevelLoader is used when present,
        /// otherwise the scene is loaded directly.
        /// </summary>
        void OnPlay()
        {
            SceneManager.selfUnitsType = new UnitClassType[UnitCellsList.Length];
            for (int i = 0; i < SelectedUnitsList.Count; i++)
            {
                SceneManager.selfUnitsType[i] = SelectedUnitsList[i].unitType;
            }
            Vehicles3D.Instance = null;
            Instance = null;

            if (LevelLoader.Instance != null)
            {
                LevelLoader.Instance.LoadLevel(Camera.main, MissionsInfo.CurMission.sceneName);
                if (Music.Instance != null)
                    Music.Instance.Stop();
            }
            else
            {
                Application.LoadLevel(MissionsInfo.CurMission.sceneName);
            }
        }

        /// <summary>
        /// Adds Vehicles3D's selected unit, then resets UnitAdded, which AddUnitToBar set to true.
        /// </summary>
        void OnAdd()
        {
            AddUnitToBar(Vehicles3D.Instance.SelectedUnit);
            UnitAdded = false;
        }

        void OnRemove()
        {
            RemoveUnitFormBar();
        }

        /// <summary>
        /// Reads the cost before Vehicles3D.OnUpgrade runs and charges that amount, then refreshes
        /// the upgrade button for the selected unit.
        /// </summary>
        void OnUpgrade()
        {
            int removeMoney = Vehicles3D.Instance.SelectedUnit.nextUpgradeCost;
            Vehicles3D.Instance.OnUpgrade();
            GameSettings.Instance.RemoveMoney(removeMoney);
            CheckUnitUpgrade(Vehicles3D.Instance.SelectedUnit);
            // Every bar entry of the upgraded type is replaced with Vehicles3D's current selected
            // unit, so OnPlay and later checks see the upgraded unit.
            for (int i = 0; i < SelectedUnitsList.Count; i++)
            {
                if (SelectedUnitsList[i] != null)
                {
                    if (SelectedUnitsList[i].unitType == Vehicles3D.Instance.SelectedUnit.unitType)
                    {
                        SelectedUnitsList[i] = Vehicles3D.Instance.SelectedUnit;
                    }
                }
            }

            // Stops after the first occupied slot; within that pass, the inner loop refreshes the
            // texture of every slot whose unit is the selected one, so all matching icons update.
            for (int i = 0; i < UnitsIconsInCellsList.Count; i++)
            {
                if (UnitsIconsInCellsList[i] != null)
                {
                    for (int j = 0; j < SelectedUnitsList.Count; j++)
                    {
                        if (Vehicles3D.Instance.SelectedUnit == SelectedUnitsList[j])
                        {
                            m_UnitTexture = UnitsIconsInCellsList[j].GetComponent<UITexture>();
                            m_UnitTexture.mainTexture = PrefabsLibrary.Instance.GetUnitBG(Vehicles3D.Instance.SelectedUnit.unitType);
                        }
                    }
                    break;
                }
            }
            
            
            //check achivments for Upgrading
            if(Achivement.Instance != null)
                Achivement.Instance.firstUpgradeUnit = 1; //первый улучшенный юнит
            
            // allUpgradeUnit is raised only while the first allUnitsUpgrade entry isn't open yet.
            if(Achivement.Instance != null && Achivement.Instance.allUnitsUpgrade[0].openAchiv == false) //все юниты улучшены
            {
                Achivement.Instance.allUpgradeUnit = 1;
            }



        }
    }

}
