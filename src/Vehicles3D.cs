/*
 * Runs the 3D showroom of a unit-choosing scene: it spawns one display model per unit type, spins
 * the selected one around a pivot, and fills stat bars for it. It also turns taps and drags into
 * adding, swapping and removing units in the bar that ChooseUnits owns. Awake builds the models
 * and the highlight positions, Start records the spin pivots and makes the first selection, and
 * Update handles input and rotation every frame. State is shared through the static Instance and
 * SelectedUnitIndex and through ChooseUnits' static selUnit, selectedInBarUnit and
 * selectionRamIndex, so handlers often set one of these before calling into ChooseUnits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.cosmo.chooseUnitsScene;
using melritec.unity.cosmo;


public class Vehicles3D : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake so other scripts and MoveIcon can reach the single scene copy.
	/// </summary>
	public static Vehicles3D Instance;
	/// <summary>
	/// Degrees per second added to the selected model's spin angle in Update.
	/// </summary>
	public float rotSpeed = 10;
	public float BGRotationSpeed = 30;
    /// <summary>
    /// Index into UnitObjList of the model last picked; a tap only changes it while no double-tap
    /// is being watched for.
    /// </summary>
    public static int SelectedUnitIndex;
	/// <summary>
	/// Length in seconds of the double-tap window, and of the pause that follows a second tap.
	/// </summary>
	private float m_DoubleClickTimeout = 0.2f;
	/// <summary>
	/// Cleared while trapDoubleClicks runs, so a tap cannot start a second selection until the
	/// window closes.
	/// </summary>
	private bool m_ClickEnable = true;
	public GameObject UnitInfoLinePrefab;
	public GameObject SelectedUnitBGObj;
	public GameObject InfoLineParent;
	public AudioSource SelectSoundObj;
	public UILabel UnitDescriptionLabel;
	public UISprite CapStarObj;
	/// <summary>
	/// Number of boxes a full stat bar has; a stat equal to its maximum fills all of them.
	/// </summary>
	public int paramsBoxCounter = 8;
	private bool m_EnableSelectUnits = true;
	/// <summary>
	/// Scale given to a bar cell lifted for dragging and to a new drag icon.
	/// </summary>
	private Vector3 m_NewScale = new Vector3(1.2f, 1.2f, 1.2f);
        
	/// <summary>
	/// Spin axis for each model, indexed by (int)UnitClassType, so all four per-type arrays need
	/// one entry per type.
	/// </summary>
	public Vector3[] unitRotAxis = new Vector3[6]{
		new Vector3(0f, 1f, -.78f),
		new Vector3(0f, 1f, -.25f),
		new Vector3(0f, 1f, -.25f),
		new Vector3(0f, 1f, -.15f),
		new Vector3(0f, 1f, -.25f),
		new Vector3(0f, 1f, -.30f)
	};
	
	/// <summary>
	/// Euler angles applied by createUnit to give each model its resting pose.
	/// </summary>
	public Vector3[] unitVehiclesRot = new Vector3[6]{
		new Vector3(32, 135, 340),
		new Vector3(20, 145, 355),
		new Vector3(20, 140, 350),
		new Vector3(20, 145, 355),
		new Vector3(20, 145, 355),
		new Vector3(00, 150, 350)
	};
	
	/// <summary>
	/// Local positions of the six models in two rows of three.
	/// </summary>
	public Vector3[] unitVehiclesPos = new Vector3[6]{
		new Vector3(-35f, 18f, -60f),
		new Vector3(+5.3f, 18f, -60f),
		new Vector3(+42f, 18f, -60f),
		new Vector3(-32f, 18f, -60f),
		new Vector3(+7.3f, 18f, -60f),
		new Vector3(+44f, 18f, -60f)
	};
	
	/// <summary>
	/// World-space pivot each model spins around; filled in Start, after Awake has placed the
	/// models.
	/// </summary>
	public Vector3[] unitRotPoint = new Vector3[6];
	
	//Units for selecting and positioning
	public List<GameObject> UnitObjList = new List<GameObject>();
	/// <summary>
	/// Where the rotating highlight sits for each type; Awake writes it by index, so the list must
	/// already hold one entry per model.
	/// </summary>
	public List<Vector3>    SelectionLocalPos = new List<Vector3>();
	
	//Parameters visualization
	private List<UnitInfoLine> unitInfoLines = new List<UnitInfoLine>();
	
	//selected Unit
	private Unit m_SelectedUnit;
	/// <summary>
	/// Plain wrapper over m_SelectedUnit; assigning it skips the pose, info and label work that
	/// SelectUnit does.
	/// </summary>
	public Unit SelectedUnit { 
		get {
			return m_SelectedUnit;
		}
		set {
			m_SelectedUnit = value;
		}
	}
	
	//Callbacks Delegates
	public delegate void DragUnitHandler(object sender);
	/// <summary>
	/// Raised by MoveIcon when a drag icon for a model is created; OnEndUnitDrag is raised on every
	/// release that destroys that icon.
	/// </summary>
	public event DragUnitHandler OnStartUnitDrag;
	public event DragUnitHandler OnEndUnitDrag;
	
	public bool EnableSelectUnits {
		get {
			return m_EnableSelectUnits;
		}
		set {
			m_EnableSelectUnits = value;
		}
	}
	
	/// <summary>
	/// Local position and rotation captured on selection; Update rebuilds the spin from them each
	/// frame and ReturnRotation restores them.
	/// </summary>
	private Vector3 selectedUnitPos;
	private Quaternion m_SelectedUnitRot;
	/// <summary>
	/// Spin angle measured from the captured pose, not added to the previous frame's rotation.
	/// </summary>
	private float m_CurRotDeg;
	
	/// <summary>
	/// Draws a red marker at each pivot in the editor; the loop runs to unitRotAxis.Length, so
	/// unitRotPoint must be at least that long.
	/// </summary>
	void OnDrawGizmos (){
		Gizmos.color = Color.red;
        for (int i = 0; i < unitRotAxis.Length; i++)
        {
			Gizmos.DrawSphere(unitRotPoint[i], .1f);
        }
    }
	
	void Awake()
	{
		Instance = this;
		//create the unit-objects and hide its shadows
		for (int u = 0; u < UnitObjList.Count; u++){
			var unit = createUnit((UnitClassType)u);
			unit.UnitShadow.SetActive(false);
		}
        //fill-in SelectionLocalPos-list
        for (int i = 0; i < UnitObjList.Count; i++){
            // Puts the highlight 10 up and 20 toward +z from the model: for the model at (-35, 18,
            // -60) that gives (-35, 28, -40).
            SelectionLocalPos[i] = new Vector3(UnitObjList[i].transform.localPosition.x,
                                                UnitObjList[i].transform.localPosition.y + 10, UnitObjList[i].transform.localPosition.z + 20);
        }
	}


    void Start()
    {
		//enter the choose units scene as the Captan
		SelectedUnitIndex = 0;
		// Starting with this true lets the first tap on a vehicle update SelectedUnitIndex;
		// trapDoubleClicks sets it false while a double-tap is being watched for.
		m_SecondClickStop = true;
		
		// Shows the upgrade button only when there is a next level and the player can pay for it;
		// for example, a cost of 500 with 300 money hides it. The inactive button is shown in its
		// place.
		var captain = UnitObjList[0].GetComponent<Unit>();
		var price = (captain == null || captain.nextUpgradeUnit == null) ? 0 : captain.nextUpgradeCost;
		ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive((price == 0 || price > GameSettings.Instance.Money) ? false : true);

		if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
		} else {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
		}
		
		// Pivots are recorded as the models' world positions here rather than in Awake, once every
		// model has been placed.
		for (int u = 0; u < UnitObjList.Count; u++) {
			unitRotPoint[u] = UnitObjList[u].transform.position;
		}
		SelectUnit();
    }
	
	/// <summary>
	/// Keeps the active and inactive upgrade buttons opposite to each other.
	/// </summary>
	public void UpgradeButtonEnable(bool state){
		ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive(state);
		ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(!state);
	}
	
	
	private void Rotation() {
		for (int u = 0; u < UnitObjList.Count; u++) {
            unitRotPoint[u] = UnitObjList[u].transform.position;
        }
	}

	
	/// <summary>
	/// Spawns the prefab for a type under this object, places and turns it from the per-type
	/// arrays, and stores it in UnitObjList at that type's index. The Unit and UnitAnimationManager
	/// components are switched off so the model stays a static display. Each type gets its own
	/// scale, and the airplane's engine object is hidden.
	/// </summary>
	private Unit createUnit(UnitClassType pType) {
		Color selectedUnitColor = Color.white;
		var gameObj = (GameObject) Instantiate(PrefabsLibrary.Instance.GetUnitPrefab(pType));
		gameObj.transform.parent = gameObject.transform;
		gameObj.transform.localPosition = unitVehiclesPos[(int)pType];
		gameObj.transform.Rotate(unitVehiclesRot[(int)pType]);
		//add object in list
		UnitObjList[(int)pType] = gameObj;
		var newUnit = gameObj.GetComponent<Unit>();
        // Accessing .material gives each renderer its own material instance, so the white tint
        // does not change the shared prefab material.
        MeshRenderer[] meshlist = newUnit.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer m in meshlist) {
            m.material.color = selectedUnitColor;
        }
        SkinnedMeshRenderer[] meshSkinlist = newUnit.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer m in meshSkinlist) {
            m.material.color = selectedUnitColor;
        }
        newUnit.enabled = false;
        newUnit.GetComponent<UnitAnimationManager>().enabled = false;
		if (newUnit.unitType == UnitClassType.Airplane) {
			newUnit.gameObject.transform.localScale = new Vector3(20, 20, 20);
			newUnit.GetComponent<melritec.unity.cosmo.units.Airplane>().engine.gameObject.SetActive(false);
		}
		if (newUnit.unitType == UnitClassType.MeleeTank) {
			newUnit.gameObject.transform.localScale = new Vector3(15, 15, 15);
		}
		if (newUnit.unitType == UnitClassType.RangeTank) {
			newUnit.gameObject.transform.localScale = new Vector3(18, 18, 18);
		}
		if (newUnit.unitType == UnitClassType.Fighter) {
			newUnit.gameObject.transform.localScale = new Vector3(18, 18, 18);
		}
		if (newUnit.unitType == UnitClassType.Arta) {
			newUnit.gameObject.transform.localScale = new Vector3(15, 15, 15);
		}
		if (newUnit.unitType == UnitClassType.Support){
			newUnit.gameObject.transform.localScale = new Vector3(15, 15, 15);
		}
		return newUnit;
	}
	
	
	/// <summary>
	/// Line objects are created only when the index passes the current count and are reused
	/// afterwards. Values are scaled to boxes: with 8 boxes, a maximum of 200 and a health of 100,
	/// the bar gets 4; the upgrade value uses the same scale.
	/// </summary>
	private void showUnitInfoLine(UnitInfoParams paramInfo, float val, float upValue, int index, int upgradeCost){
		if (index >= unitInfoLines.Count) {
			unitInfoLines.Add((Instantiate(UnitInfoLinePrefab) as GameObject).GetComponent<UnitInfoLine>());
		}
		unitInfoLines[index].Init(index, PrefabsLibrary.Instance.GetLocalizationParamName(paramInfo), paramsBoxCounter / (float)PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * val, paramsBoxCounter / (float)PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * upValue, upgradeCost, val);
		unitInfoLines[index].Enable(true);
	}
	
	//shows unit charater info
	public void ShowUnitInfo(Unit unit){
		int ind = 0;
		// When there is no paid next level, every upgrade value passed below is 0.
		var upgUnit = (unit.nextUpgradeCost <= 0 || unit.nextUpgradeUnit == null) ? null : unit.nextUpgradeUnit.GetComponent<Unit>();
        // The order of the lines sets their indices, which ShowCaptanBonus uses to place bonus
        // numbers, so a bonus array must follow this order. Support units show three lines and are
        // cast to HealUnit for RestoreHP.
        switch (unit.unitType)
        {
            case UnitClassType.Airplane:
            case UnitClassType.MeleeTank:
            case UnitClassType.RangeTank:
            case UnitClassType.Fighter:
            case UnitClassType.Arta:
				showUnitInfoLine(UnitInfoParams.Health, unit.health, (upgUnit == null) ? 0 : upgUnit.health, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.Damage, unit.damage, (upgUnit == null) ? 0 : upgUnit.damage, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.AttackRange, unit.shootRadius, (upgUnit == null) ? 0 : upgUnit.shootRadius, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius, (upgUnit == null) ? 0 : upgUnit.moveRadius, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.Ammo, unit.ammo, (upgUnit == null) ? 0 : upgUnit.ammo, ind++, unit.nextUpgradeCost);
                break;
            case UnitClassType.Support:
				showUnitInfoLine(UnitInfoParams.Health, unit.health, (upgUnit == null) ? 0 : upgUnit.health, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius, (upgUnit == null) ? 0 : upgUnit.moveRadius, ind++, unit.nextUpgradeCost);
				showUnitInfoLine(UnitInfoParams.RestoreHP, (unit as HealUnit).addHP, (upgUnit == null) ? 0 : (upgUnit as HealUnit).addHP, ind++, unit.nextUpgradeCost);
                break;

            default:
                Log.error("Vehicles3D.showUnitInfo unknown unit type {0}", unit.unitType);
                break;
        }
		for (;ind < unitInfoLines.Count; ind ++){
			unitInfoLines[ind].Enable(false);
		}
	}
	
	//Unit selection by unit-type method
	public void OnUnitCellClick(Unit unit, int barIndex) {
		// Selects the display model of the same type, not necessarily the instance that was
		// passed.
		SelectUnit(unit.unitType);
		
		SelectSoundObj.volume = (GameSettings.SoundVolume);
		SelectSoundObj.Play();

		// Moves the bar highlight: selectionRamIndex below 0 means no cell is highlighted yet, so
		// only the new one is turned on.
		if (barIndex != ChooseUnits.selectionRamIndex) {
			if (ChooseUnits.selectionRamIndex < 0) {
				ChooseUnits.Instance.UnitsCellsSelectionList[barIndex].gameObject.SetActive(true);
				ChooseUnits.selectionRamIndex = barIndex;
			} else {
				ChooseUnits.Instance.UnitsCellsSelectionList[ChooseUnits.selectionRamIndex].gameObject.SetActive(false);
				ChooseUnits.Instance.UnitsCellsSelectionList[barIndex].gameObject.SetActive(true);
				ChooseUnits.selectionRamIndex = barIndex;
			}
		}

		// Called after SelectUnit, which always clears the bonus first; bar slot 0 is the captain
		// slot.
		ShowCaptanBonus(ChooseUnits.selectionRamIndex == 0);
		if (unit == null) {
			unit = m_SelectedUnit;
		}
		
		// Finds the clicked unit among the display models; it is -1 when the unit is not one of
		// them.
		if (UnitObjList.IndexOf(unit.gameObject) != SelectedUnitIndex) {
			SelectedUnitIndex = UnitObjList.IndexOf(unit.gameObject);
		}
		
		// Records the bar slot and shows the remove button instead of the add button, since the
		// unit clicked sits in the bar.
		ChooseUnits.selectedInBarUnit = barIndex;
		ChooseUnits.Instance.removeB.gameObject.SetActive(true);
		ChooseUnits.Instance.addB.gameObject.SetActive(false);
		var price = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
		ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive((price == 0 || price > GameSettings.Instance.Money) ? false : true);

		if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
		} else {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
		}

		ChooseUnits.selUnit = unit;
	}
	
	
	/// <summary>
	/// Falls back to the second model when the first model's collider object in ChooseUnits is
	/// inactive.
	/// </summary>
	public void SelectUnit() {
		if (!ChooseUnits.Instance.UnitPrefabsCollidersList[0].gameObject.activeSelf){
			SelectUnit(UnitObjList[1].GetComponent<Unit>());
		} else {
			SelectUnit(UnitObjList[0].GetComponent<Unit>());
		}
	}
	
	//select unit by unitType
	public void SelectUnit(UnitClassType pType) {
		SelectUnit(FindUnitByType(pType));
	}
	
	/// <summary>
	/// Clears any captain bonus even when the unit is already selected. Otherwise it puts the
	/// previous model back to its captured pose, then captures the new one's pose with the spin
	/// angle at 0 so Update starts the spin from there.
	/// </summary>
	public void SelectUnit(Unit unit) {
		ShowCaptanBonus(false);
		if (m_SelectedUnit == unit) {
			return;
		}
		if (m_SelectedUnit != null) {
			ReturnRotation(m_SelectedUnit);
		}
		if (unit != null) {
			var utype = (int)unit.unitType;
			SelectedUnitBGObj.transform.localPosition = SelectionLocalPos[utype];
			m_SelectedUnitRot = unit.transform.localRotation;
			selectedUnitPos = unit.transform.localPosition;
			m_CurRotDeg = 0;
			ShowUnitInfo(unit);
		}
		
		m_SelectedUnit = unit;
		// The unit is dereferenced below, so callers must pass a non-null unit.
		ChooseUnits.Instance.CheckUnitUpgrade(unit);
		
		// The description key is the type name; the name label uses the type name plus "Unit",
		// followed by the level name taken from UnitLevelsArray[level].
		UnitDescriptionLabel.text = LocalizationManager.GetText(unit.unitType.ToString());
		ChooseUnits.Instance.UnitNameLabel.text = LocalizationManager.GetText(m_SelectedUnit.unitType.ToString() + "Unit");
		ChooseUnits.Instance.UnitNameLabel.text += " " + GameSettings.Instance.UnitLevelsArray[m_SelectedUnit.level];
	}
	
	
	/// <summary>
	/// Money and cost are read before the model is replaced, since the replacement has its own next
	/// cost. Destroy is deferred to the end of the frame, so SelectUnit can still restore the old
	/// model's pose.
	/// </summary>
	public void OnUpgrade() {
		var money = GameSettings.Instance.Money;
		var cost = m_SelectedUnit.nextUpgradeCost;
		var type = m_SelectedUnit.unitType;
		
		DestroyObject(m_SelectedUnit.gameObject);
		GameSettings.Instance.AddUnitLevel(type);
		var unit = createUnit(type);
		unit.UnitShadow.SetActive(false);
		SelectUnit(unit);
		ChooseUnits.selUnit = unit;
		Log.message("OnUpgrade type={0} lvl={1}", type, GameSettings.Instance.GetUnitLevel(type));
		
		
		// m_SelectedUnit is now the new model, so money minus the paid cost is compared with the
		// next upgrade's price: with 1000 money, a 400 cost and a next price of 700, 600 < 700
		// hides the button.
		if (money - cost < m_SelectedUnit.nextUpgradeCost){
			ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive(false);
		}
		// A cost of 0 means there was no paid upgrade, so the button stays hidden.
		if (cost == 0) {
			ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive(false);
		}


		if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
		} else {
			ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
		}
	}
	
	
	//find unit object list depending on the type
	public Unit FindUnitByType(UnitClassType pType) {
		foreach(var u in UnitObjList) {
			var unit = u.GetComponent<Unit>();
			if (unit.unitType == pType) {
				return unit;
			}
		}
		
		Log.error("Vehicles3D.FindUnitByType unknown type {0}", pType);

		return null;
	}
		
	
	/// <summary>
	/// Toggles the star and the "+N" texts on the info lines. The flag makes clearing happen only
	/// once after they were shown, and only positive bonuses are written, so a zero leaves that
	/// line's text unchanged.
	/// </summary>
	public void ShowCaptanBonus(bool state){
		CapStarObj.gameObject.SetActive(state);
		
		if (!state) {			
			if (m_CapBonusShowed) {
				foreach(var l in unitInfoLines) {
					l.InfoBonus.text = string.Empty;
				}
				m_CapBonusShowed = false;
			}
			return;
		}
		
		// bonuses[i] is written to line i, so the array may not be longer than the number of
		// created lines.
		var bonuses = PrefabsLibrary.Instance.GetCaptanBonuses(SelectedUnit.unitType);
		for (int i = 0; i < bonuses.Length; i ++) {
			if (bonuses[i] > 0) {
				unitInfoLines[i].InfoBonus.text = "+" + bonuses[i];
			}
		}
		m_CapBonusShowed = true;
	}
	

    /// <summary>
    /// Drag state: m_dragIcon is set by the Tap hold timer, m_NoDragIcon blocks a second drag from
    /// starting, and m_SecondClickStop is false while a double-tap window is open.
    /// </summary>
    private bool m_dragIcon;
    private bool m_NoDragIcon;
	private bool m_CapBonusShowed;
	private bool m_SecondClickStop;

    /// <summary>
    /// Casts a ray from the main camera through the screen point and returns the collider's object
    /// that is hit first, or null.
    /// </summary>
    private GameObject getMouseClickObject(Vector3 mousePos) { 
		var ray = Camera.main.ScreenPointToRay(mousePos);
        RaycastHit rayHit;
		GameObject obj = null;
        if (Physics.Raycast(ray, out rayHit)) {
            obj = rayHit.collider.gameObject;
		}
		return obj;
	}
	
	/// <summary>
	/// Maps a hit to a model through PositionInArray.arrayPosition, which must be a valid
	/// UnitObjList index. It returns null when nothing is hit or the hit object has no such
	/// component. It also refreshes the upgrade buttons and clears UnitAdded, so calling it has
	/// side effects.
	/// </summary>
	private Unit getMouseClickUnit(Vector3 mousePos) {
		if (getMouseClickObject(mousePos) != null) {
           
			if (getMouseClickObject(mousePos).GetComponent<PositionInArray>() == null) {
				return null;
			}
			var modelIndex = getMouseClickObject(mousePos).GetComponent<PositionInArray>().arrayPosition;
			if (modelIndex != SelectedUnitIndex && m_SecondClickStop == true) {
				SelectedUnitIndex = modelIndex;
			}
			var unitObj = UnitObjList[modelIndex];
			
			// Right after a unit has been added, only price and money decide the button.
			if (ChooseUnits.Instance.UnitAdded == true) {
				if (unitObj != null) {
					var unit = unitObj.GetComponent<Unit>();
					var price = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
					
					ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive((price == 0 || price > GameSettings.Instance.Money) ? false : true);

					if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
						ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
					} else {
						ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
					}
				}
			} else {
				if (unitObj != null) {
					var unit = unitObj.GetComponent<Unit>();
                    var index = UnitObjList.IndexOf(unitObj);
					
					// With none of the unit in the library, a mission availability below 1 forces
					// the button off; otherwise the usual price check applies.
					if (ChooseUnits.Instance.LibraryUnitsCount[index] != 0) {
						var price = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
						ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive((price == 0 || price > GameSettings.Instance.Money) ? false : true);

						if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
							ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
						} else {
							ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
						}
					} else {
						if (MissionsInfo.CurMission.awailable[index] < 1) {
							ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive(false);
							ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
						} else {
							var price = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
							ChooseUnits.Instance.ButtonUpgrade.gameObject.SetActive((price == 0 || price > GameSettings.Instance.Money) ? false : true);

							if (ChooseUnits.Instance.ButtonUpgrade.gameObject.activeSelf) {
								ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(false);
							} else {
								ChooseUnits.Instance.ButtonUpgradeNotActive.gameObject.SetActive(true);
							}
						}
					}
				}
			}
			ChooseUnits.Instance.UnitAdded = false;
			if (unitObj != null) {
				return unitObj.GetComponent<Unit>();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only mode 0, a single tap, is handled. While a double-tap window is open, a tap selects
	/// nothing, and each tap that does select opens a new window.
	/// </summary>
	private void updateInputClick(int pMode, Vector3 mousePos) {
		switch(pMode)
		{
			case 0:{
				Unit unit = getMouseClickUnit(mousePos);
				if (unit != null && m_ClickEnable) {
					m_ClickEnable = false;
					SelectUnit(unit);
					// Passes -1 so the selection comes from the 3D model rather than a bar slot.
					ChooseUnits.Instance.SelectBarUnit(-1, false);
					StartCoroutine(trapDoubleClicks(m_DoubleClickTimeout));
				}
			}
				break;
		}
	}
	
	/// <summary>
	/// Watches for a second touch within the window. If it lands on the same model, that unit is
	/// offered to the bar. For example, a tap at 5.0 s sets the end to 5.2; a second tap at 5.1
	/// adds the unit, waits until 5.3, and the loop ends.
	/// </summary>
	private IEnumerator trapDoubleClicks(float timer) {
		m_SecondClickStop = false;
		float endTime = Time.time + timer;
		Unit firstUnit = SelectedUnit;
		while (Time.time < endTime) {
			if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) {
				if (firstUnit == getMouseClickUnit(Input.touches[0].position)){
					ChooseUnits.Instance.TryToAddUnitToBar(SelectedUnit, -1);
				}
				// The pause after a second tap keeps index updates blocked a little longer, so the
				// same touch is not treated as a new pick.
				yield return new WaitForSeconds(m_DoubleClickTimeout);
				m_SecondClickStop = true;
			}
			else{
				yield return 0;
			}
		}
		// Both flags are restored on every way out of the loop, which reopens single taps.
		m_ClickEnable = true;
		m_SecondClickStop = true;
		yield return 0;
	}

	private void updateControls() {
		// Taps fire on touch release, and only when exactly one finger is down.
		if(Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended) {
			updateInputClick(0, Input.touches[0].position);
		}
	}

	
	private void RotateBGSelection(){
		SelectedUnitBGObj.transform.Rotate(
			new Vector3(0, 0, 1), 
			Time.deltaTime * BGRotationSpeed
		);
	}
	

	
	void Update() {
		// When disabled, input, highlight rotation and the model spin all stop.
		if (!m_EnableSelectUnits) {
			return;
		}

		updateControls();
		
		
		RotateBGSelection();
		
		
		// A lifted bar cell and a drag icon follow the pointer at a fixed z of 104.
		if (m_MoveCell != null)
		{

            m_MoveCell.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 104);
		}

        if (m_MoveUnitIcon != null)
        {

            m_MoveUnitIcon.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 104);
        }

        // A press on a bar cell or on a model starts the hold timer; the cell's start position and
        // bar slot are stored for a later swap or return.
        if (Input.GetMouseButtonDown(0))
        {
			
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit rayHit;
            if (Physics.Raycast(ray, out rayHit)){
                if (rayHit.collider.gameObject.GetComponent<ChooseUnitCell>())
                {

					
                    m_StartPosition = rayHit.collider.gameObject.transform.position;
                    ChooseUnits.selectedInBarUnit = rayHit.collider.gameObject.GetComponent<ChooseUnitCell>().barIndex;
                    m_CellFirst = rayHit.collider.gameObject;
                    StartCoroutine("Tap");
                }
                if (rayHit.collider.gameObject.GetComponent<PositionInArray>())
                {
                    StartCoroutine("Tap");
                }
            }
			
			
        }

        // Dragging begins only once Tap has seen the press held for 0.1 s and exactly one touch is
        // down.
        if (Input.GetMouseButton(0) && Input.touchCount == 1 && m_dragIcon == true)
        {
            MoveIcon();

        }
        if (Input.GetMouseButtonUp(0))
        {
            // Stopping Tap here means a quick click never sets m_dragIcon.
            StopCoroutine("Tap");
            if (m_MoveCell != null)
            {
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit rayHit;
                if (Physics.Raycast(ray, out rayHit))
                {

                    if (rayHit.collider.gameObject.GetComponent<ChooseUnitCell>())
                    {
                        var movedCell = m_MoveCell.GetComponent<ChooseUnitCell>();
                        var targetCell = rayHit.collider.gameObject.GetComponent<ChooseUnitCell>();
                        // Cells are swapped only when one of them is bar slot 0. The swap covers
                        // their positions, the three parallel ChooseUnits lists and their barIndex
                        // values, so the lists stay aligned with the cells.
                        if (movedCell.barIndex == 0 || targetCell.barIndex == 0)
                        {
                            Debug.Log("Replace");
                            movedCell.transform.localScale = Vector3.one;
                            movedCell.transform.position = targetCell.transform.position;
                            targetCell.transform.position = m_StartPosition;
                            var uni = ChooseUnits.Instance.SelectedUnitsList[movedCell.barIndex];
                            ChooseUnits.Instance.SelectedUnitsList[movedCell.barIndex] = ChooseUnits.Instance.SelectedUnitsList[targetCell.barIndex];
                            ChooseUnits.Instance.SelectedUnitsList[targetCell.barIndex] = uni;
                            var a = movedCell.barIndex;
                            movedCell.barIndex = targetCell.barIndex;
                            targetCell.barIndex = a;
                            var inBar = ChooseUnits.Instance.UnitsAreInBarList[movedCell.barIndex];
                            ChooseUnits.Instance.UnitsAreInBarList[movedCell.barIndex] = ChooseUnits.Instance.UnitsAreInBarList[targetCell.barIndex];
                            ChooseUnits.Instance.UnitsAreInBarList[targetCell.barIndex] = inBar;
                            var icon = ChooseUnits.Instance.UnitsIconsInCellsList[movedCell.barIndex];
                            ChooseUnits.Instance.UnitsIconsInCellsList[movedCell.barIndex] = ChooseUnits.Instance.UnitsIconsInCellsList[targetCell.barIndex];
                            ChooseUnits.Instance.UnitsIconsInCellsList[targetCell.barIndex] = icon;
                            SelectUnit(movedCell.Unit);
                            foreach (var s in ChooseUnits.Instance.UnitsCellsSelectionList)
                                    s.gameObject.SetActive(false);
                            // All highlights are cleared and -1 marks that no cell is highlighted.
                            ChooseUnits.selectionRamIndex = -1;
                            ChooseUnits.selUnit = m_SelectedUnit;
                            m_MoveCell.collider.enabled = true;

                          
                        }
                        else
                        {
                            TurnBack();
                        }
                    }
                    else if (ChooseUnits.Instance.UnitPlaceCellsList.Contains(rayHit.collider.gameObject))
                    {
                        TurnBack();
                    }
                    else
                    {

                        DeleteIcon();
                        
                    }
                }
                else
                {
                    DeleteIcon();
                }

                m_MoveCell = null;
                m_NoDragIcon = false;
            }
            if (m_MoveUnitIcon != null)
            {
                // Every path below destroys the icon, so its own material copy goes with it.
                Destroy(m_MoveUnitIcon.GetComponent<UITexture>().material);
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit rayHit;
                if (Physics.Raycast(ray, out rayHit))
                {

                    // Dropping an icon onto a bar cell replaces that cell's unit. selUnit points
                    // at the cell's unit only around RemoveUnitFormBar and is restored to the
                    // dragged unit before AddUnitToBar.
                    if (rayHit.collider.gameObject.GetComponent<ChooseUnitCell>())
                    {
                        var selectedCell = rayHit.collider.gameObject.GetComponent<ChooseUnitCell>();
                        var draggedUnit = ChooseUnits.selUnit;
                        ChooseUnits.selectedInBarUnit = selectedCell.barIndex;

                        SelectUnit(selectedCell.Unit);
                        ChooseUnits.selUnit = selectedCell.Unit;
                        ChooseUnits.Instance.RemoveUnitFormBar();
                        Destroy(m_MoveUnitIcon);
                        ChooseUnits.selUnit = draggedUnit;
                        SelectUnit(ChooseUnits.selUnit);
                        ChooseUnits.Instance.AddUnitToBar(ChooseUnits.selUnit);
                        if (OnEndUnitDrag != null) {
							OnEndUnitDrag(this);
						}
                    }
                    else
                    {

                        ChooseUnits.Instance.AddUnitToBar(ChooseUnits.selUnit);
                        Destroy(m_MoveUnitIcon);
                        if (OnEndUnitDrag != null) {
							OnEndUnitDrag(this);
						}
                    }
                }
                else
                {
                    if (OnEndUnitDrag != null) {
						OnEndUnitDrag(this);
					}
                    Destroy(m_MoveUnitIcon);
                }
                // Turns the model colliders back on; MoveIcon turned them off when the drag
                // started.
                for (int i = 0; i < ChooseUnits.Instance.UnitPrefabsCollidersList.Count; i++) {
                    ChooseUnits.Instance.UnitPrefabsCollidersList[i].enabled = true;
                }

                m_NoDragIcon = false;
            }
            // Clears the start position and the drag flag after every release, whether or not
            // anything was being dragged.
            m_StartPosition = Vector3.zero;
            m_dragIcon = false;
        }
		
		

		//****rotation******
		if (m_SelectedUnit != null) {
			m_SelectedUnit.transform.localPosition = selectedUnitPos;
			m_SelectedUnit.transform.localRotation = m_SelectedUnitRot;
			m_CurRotDeg += rotSpeed * Time.deltaTime;
            m_SelectedUnit.transform.RotateAround(unitRotPoint[(int)m_SelectedUnit.unitType], unitRotAxis[(int)m_SelectedUnit.unitType], m_CurRotDeg);
			if (m_CurRotDeg > 360) {
				m_CurRotDeg -= 360;
			}
		}
	}

	/// <summary>
	/// Puts a model back to the pose captured when it was selected; its local position ends up as
	/// selectedUnitPos.
	/// </summary>
	public void ReturnRotation(Unit u) {
		u.transform.localPosition = unitVehiclesPos[(int)u.unitType];
		u.transform.localRotation = m_SelectedUnitRot;
		u.transform.localPosition = selectedUnitPos;
	}
   
    /// <summary>
    /// Starts a drag only while no cell is being moved, and only once per press, because
    /// m_NoDragIcon blocks a restart.
    /// </summary>
    private void MoveIcon() {
        if (m_MoveCell == null)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit rayHit;
            if (Physics.Raycast(ray, out rayHit))
            {
                // Lifts the pressed cell by 25 in y and 5 toward the camera and scales it to 1.2.
                // Its collider is turned off so the drop raycast hits whatever lies under it.
                if (rayHit.collider.gameObject.GetComponent<ChooseUnitCell>() && m_NoDragIcon == false && m_CellFirst != null)
                {
                    m_MoveCell = m_CellFirst;
                    m_CellFirst = null;
                    m_MoveCell.collider.enabled = false;
                    m_MoveCell.transform.position = new Vector3(m_MoveCell.transform.position.x, m_MoveCell.transform.position.y + 25, m_MoveCell.transform.position.z - 5);
                    m_MoveCell.transform.localScale = m_NewScale;
                    m_NoDragIcon = true;

                }
                // Pressing a model selects it. The add button turns off when the library has none
                // of that type and turns on when a bar slot is free; a drag icon is made only
                // while the add button is active.
                if (rayHit.collider.gameObject.GetComponent<PositionInArray>() && m_NoDragIcon == false)
                {
                    ChooseUnits.selUnit = UnitObjList[rayHit.collider.gameObject.GetComponent<PositionInArray>().arrayPosition].GetComponent<Unit>();
                    SelectUnit(ChooseUnits.selUnit);
                    if (ChooseUnits.Instance.LibraryUnitsCount[Instance.SelectedUnit == null ? 0 : (int)SelectedUnit.unitType] == 0)
                    {
                        ChooseUnits.Instance.addB.gameObject.SetActive(false);
                    }
                    else if (ChooseUnits.Instance.IsFreeSlots())
                    {
                        ChooseUnits.Instance.addB.gameObject.SetActive(true);
                    }

                    if (ChooseUnits.Instance.addB.gameObject.activeSelf == true)
                    {
                        // Model colliders are turned off so the drop raycast passes through to bar
                        // cells.
                        for (int i = 0; i < ChooseUnits.Instance.UnitPrefabsCollidersList.Count; i++) {
                            ChooseUnits.Instance.UnitPrefabsCollidersList[i].enabled = false;
                        }
                        var newIcon = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 25, 50);
                        var icon = Instantiate(ChooseUnits.Instance.UnitCellPrefab, newIcon, Quaternion.identity) as GameObject;
                        icon.gameObject.transform.parent = ChooseUnits.Instance.MainParentObj.transform;
                        icon.gameObject.transform.localScale = m_NewScale;
                        icon.gameObject.transform.parent = ChooseUnits.Instance.gameObject.transform;
                        var texture = icon.GetComponent<UITexture>();
                        // The icon gets its own material so setting its texture does not change
                        // the prefab's shared material.
                        texture.material = new Material(texture.material);
                        texture.mainTexture = PrefabsLibrary.Instance.GetUnitBG(ChooseUnits.selUnit.unitType);
                        m_MoveUnitIcon = icon;
                        m_MoveUnitIcon.collider.enabled = false;
                        m_NoDragIcon = true;
                        if (OnStartUnitDrag != null) {
							OnStartUnitDrag(this);
						}
                    }
                    else
                    {
                        m_NoDragIcon = false;
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Removes the dragged cell's unit from the bar. Calling OnUnitCellClick first updates the
    /// highlight, the bar slot and selUnit, so RemoveUnitFormBar acts on that cell.
    /// </summary>
    private void DeleteIcon()
    {
        var movedCell = m_MoveCell.GetComponent<ChooseUnitCell>();
        SelectUnit(ChooseUnits.Instance.SelectedUnitsList[movedCell.barIndex]);
        OnUnitCellClick(ChooseUnits.Instance.SelectedUnitsList[movedCell.barIndex], movedCell.barIndex);
        ChooseUnits.selUnit = ChooseUnits.Instance.SelectedUnitsList[movedCell.barIndex];
        ChooseUnits.Instance.RemoveUnitFormBar();
    }
    /// <summary>
    /// Returns a lifted cell to its start position and normal scale and turns its collider back on.
    /// </summary>
    private void TurnBack()
    {
        m_MoveCell.transform.localScale = Vector3.one;
        m_MoveCell.transform.position = m_StartPosition;
        m_MoveCell.collider.enabled = true;
    }

    /// <summary>
    /// m_CellFirst is the cell pressed last; it becomes m_MoveCell once a drag starts.
    /// m_MoveUnitIcon is the icon dragged from a model.
    /// </summary>
    private GameObject m_MoveCell;
    private GameObject m_CellFirst;
    private GameObject m_MoveUnitIcon;
    private Vector3 m_StartPosition;
    /// <summary>
    /// A press counts as a drag only when it is held for 0.1 s; releasing earlier stops this
    /// coroutine before it sets the flag.
    /// </summary>
    IEnumerator Tap()
    {
        yield return new WaitForSeconds(0.1f);
        m_dragIcon = true;
    }
}
