/*
 * Shows the unit models of the unit choice scene, spins the selected one, and turns taps and drags
 * into selection and bar changes. Start builds one model for each ShowUnitsOrder entry into
 * UnitObjList. While selection is enabled, Update runs touch clicks, the mouse down, press and up
 * drag steps, the spin and a hold timer, in that order. A press on a model or on an occupied bar
 * cell subscribes one handler to DragTimeElapsedHandler; CalculateTimer fires it after the hold
 * delay, and OnMouseButtonUp clears it along with the drag flags. Selection, info lines, labels
 * and bar changes are passed to ChooseUnitsManager.Instance, which must already exist when Start
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.units;
using melritec.unity.cosmo.chooseUnitsScene;

public class ChooseUnitsModelsManager : MonoBehaviour 
{
	#region public types
	public delegate void DragUnitHandler (object sender);
	#endregion // Public types

	#region API
	/// <summary>
	/// Set in Awake, so other components can reach it from their own Start.
	/// </summary>
	public static ChooseUnitsModelsManager Instance;
	/// <summary>
	/// Reset to 0 at the end of Start.
	/// </summary>
	public static int SelectedUnitIndex;
	public GameObject UnitInfoLinePrefab;
	public GameObject UnitSelectionObj;
	public GameObject InfoLineParentObj;
	public UITexture DragUnitObj;
	public List<BoxCollider> UnitObjCollidersList;

	public List<Unit> UnitObjList { get { return m_UnitObjList; } }
	public Unit SelectedUnit { get { return m_SelectedUnit; } set { m_SelectedUnit = value; } }
	public bool EnableSelectUnits { get { return m_EnableSelectUnits; } set { m_EnableSelectUnits = value; } }
	public List<UnitInfoLine> UnitInfoLines { get { return m_UnitInfoLines; } }

	/// <summary>
	/// Display order of the models: each position maps to the UnitClassType member with the same
	/// name through ConvertUnitType, and Max (6) gives the count.
	/// </summary>
	public enum ShowUnitsOrder 
	{    
		Airplane,
		MeleeTank,
		Fighter,
		RangeTank,
		Arta,
		Support,
		Max,
	};
	#endregion // API

	#region private types
	/// <summary>
	/// Number of boxes an info line fills when a parameter is at its maximum value.
	/// </summary>
	private const int m_ParamsBoxCount = 8;
	/// <summary>
	/// Spin speed in degrees per second; Start also adds it to z when it builds
	/// m_UnitObjSelectionPositions.
	/// </summary>
	private const float m_UnitRotSpeed = 20;
	/// <summary>
	/// Length, in seconds, of the window in which a second tap on the same unit adds it to the bar.
	/// </summary>
	private const float m_DoubleClickTimeout = 0.2f;
	private const float m_UnitSelectionRotationSpeed = 30;

	private delegate void OnWaitDragTimeElapsed();
	#endregion // Private types

	#region private fields
	private Unit m_SelectedUnit;
	private bool m_ClickEnable = true;
	private bool m_EnableSelectUnits = true;
	/// <summary>
	/// True between a press on a model or cell and the moment the hold timer fires or the button is
	/// released.
	/// </summary>
	private bool m_WaitDragIcon = false;
	private bool m_CanDragModelIcon = false;
	private bool m_CanDragCelllIcon = false;
	/// <summary>
	/// ShowUnitsOrder index of the pressed model or index of the pressed bar cell, depending on
	/// which handler was subscribed.
	/// </summary>
	private int m_UnitIndexButtonDown = -1;
	/// <summary>
	/// Hold time in seconds before a press turns into a drag; a release before 0.2 s clears the
	/// handler, so a short tap never starts a drag.
	/// </summary>
	private float m_DragIconWaitTime = 0.2f;
	private float m_CurTimeDragIcon = 0;
	/// <summary>
	/// Angle accumulated since selection; RotateUnit applies it to the stored rest pose each frame.
	/// </summary>
	private float m_CurRotDeg;
	/// <summary>
	/// Rest pose of the selected model, captured in SelectUnit and restored by RotateUnit and
	/// ReturnRotation.
	/// </summary>
	private Vector3 m_SelectedUnitPos;
	private Quaternion m_SelectedUnitRot;
	private Material m_DragMaterial;
	/// <summary>
	/// Pre-filled with ShowUnitsOrder.Max (6) null entries, so Start can assign models by index
	/// instead of adding them.
	/// </summary>
	private List<Unit> m_UnitObjList = new List<Unit> (new Unit[(int)ShowUnitsOrder.Max]);
	private List<UnitInfoLine> m_UnitInfoLines = new List<UnitInfoLine>();
	private Vector3[] m_UnitObjSelectionPositions;
	/// <summary>
	/// Pivot for each unit's spin, indexed by the integer value of its unitType; Start overwrites
	/// entries 0 to 5 with world positions of the created models.
	/// </summary>
	private Vector3[] unitRotPoint = 
	{
		new Vector3(-288, 135, 70),
		new Vector3(-247, 132, 70),
		new Vector3(2.70f, 3.3f, -4.1f),
		new Vector3(-3f, 0f, -4.35f),
		new Vector3(0.1f, 0f, -3.65f),
		new Vector3(2.84f, 0f, -3.57f),
	};

	/// <summary>
	/// Spin axis for each unit, indexed by the integer value of its unitType in RotateUnit.
	/// </summary>
	private Vector3[] unitRotAxis = 
	{
		new Vector3(0 ,1, -0.78f),
		new Vector3(0 ,1, -0.25f),
		new Vector3(0, 1, -0.25f),
		new Vector3(0, 1, -0.15f),
		new Vector3(0, 1, -0.25f),
		new Vector3(0, 1, -0.3f),
	};

	/// <summary>
	/// This table and the position and scale tables below are indexed by the integer value of
	/// UnitClassType in CreateUnit.
	/// </summary>
	private Vector3[] unitVehiclesRot = 
	{
		new Vector3(32, 135, 340), // planeVehiclesRot,
		new Vector3(20, 145, 355), // meleeTankVehiclesRot,
		new Vector3(20, 140, 350), // fingterVehiclesRot,
		new Vector3(20, 145, 355), // rangeTankVehiclesRot,
		new Vector3(20, 145, 355), // artaVehiclesRot,
		new Vector3(0, 150, 350), // supportVehiclesRot,
	};

	private Vector3[] unitVehiclesPos = 
	{
		new Vector3(-40, 16, -60), // planeVehiclesPos,
		new Vector3(4, 15, -60), // meleeTankVehiclesPos,
		new Vector3(-35, -31 , -60), // fingterVehiclesPos,
		new Vector3(50f, 15 , -60), // rangeTankVehiclesPos,
		new Vector3(10, -28, -60), // artaVehiclesPos,
		new Vector3(55, -28, -60), // supportVehiclesPos,
	};

	private Vector3[] unitVehiclesScale = 
	{
		new Vector3(21, 21 , 21), // planeVehiclesScale,
		new Vector3(17, 17, 17), // meleeTankVehiclesScale,
		new Vector3(21, 21 , 21), // fingterVehiclesScale,
		new Vector3(21f, 21, 21), // rangeTankVehiclesScale,
		new Vector3(18, 18, 18), // artaVehiclesScale,
		new Vector3(15, 15, 15), // supportVehiclesScale,
	};
	#endregion // Private fields

	#region private Events
	/// <summary>
	/// Holds the handler chosen on button down; it is invoked at most once and then set to null,
	/// either by CalculateTimer or by OnMouseButtonUp.
	/// </summary>
	private event OnWaitDragTimeElapsed DragTimeElapsedHandler;
	#endregion // Private Events

	#region public Events
	/// <summary>
	/// Raised only for drags that start from a model, not for drags that start from a bar cell.
	/// </summary>
	public event DragUnitHandler OnStartUnitDrag;
	public event DragUnitHandler OnEndUnitDrag;
	#endregion // Public Events

	#region MonoBehaviour
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start() 
	{
		// m_UnitObjList already has 6 entries, so this array matches the loop below.
		m_UnitObjSelectionPositions = new Vector3[m_UnitObjList.Count];

		for (int index = 0; index < (int)ShowUnitsOrder.Max; ++index)
		{
			// Index 2, for example, is "Fighter" in ShowUnitsOrder, so ConvertUnitType builds a
			// UnitClassType.Fighter model in slot 2.
			UnitObjList[index] = CreateUnit (ConvertUnitType(index));
			m_UnitObjSelectionPositions[index] = new Vector3 (UnitObjList[index].gameObject.transform.localPosition.x, 
			                                                  UnitObjList[index].gameObject.transform.localPosition.y + 10, 
			                                                  UnitObjList[index].gameObject.transform.localPosition.z + m_UnitRotSpeed);
		}
		
		for (int i = 0; i < UnitObjList.Count; i++)
		{
			// Replaces the fixed pivots with the world position of each created model.
			unitRotPoint[i] = UnitObjList[(int)ConvertUnitType(i)].transform.position;
		}

		ChooseUnitsManager.Instance.SetUnitsState( );
		// Must follow the model loop, because it reads UnitObjList[0] or [1].
		SelectUnit();
		SelectedUnitIndex = 0;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if ( !m_EnableSelectUnits ) return;

		// The touch click runs before the drag steps, and the hold timer runs last, so a release
		// in this frame has already cleared the handler before the timer can fire it.
		UpdateControls( );
		OnMouseButtonDown();
		OnMouseButtonPress();
		OnMouseButtonUp();
		RotateUnit();

		UnitSelectionObj.transform.Rotate( new Vector3(0, 0, 1), Time.deltaTime * m_UnitSelectionRotationSpeed);
		CalculateTimer();
	}
	#endregion // MonoBehaviour

	#region Selected
	/// <summary>
	/// Selects the first model, or the second one when the first model's collider object is
	/// inactive.
	/// </summary>
	public void SelectUnit()
	{
		if (!UnitObjCollidersList[0].gameObject.activeSelf)
		{
			SelectUnit(UnitObjList[1]);
		}
		else
		{
			SelectUnit(UnitObjList[0]);
		}
	}
	
	/// <summary>
	/// pType is cast to an int and read as a ShowUnitsOrder index by FindUnitByType.
	/// </summary>
	public void SelectUnit(UnitClassType pType)
	{
		SelectUnit(FindUnitByType(pType));
	}

	public void SelectUnit(Unit unit)
	{
		// Does nothing for a missing unit or a repeat selection, so the spin and info lines are
		// not reset.
		if (unit == null) return;
		if (m_SelectedUnit == unit) return;

		if (m_SelectedUnit != null)
		{
			// Restores the previous model's rest pose; this must run before m_SelectedUnitRot and
			// m_SelectedUnitPos are overwritten below.
			ReturnRotation(m_SelectedUnit);
		}

		UnitSelectionObj.transform.localPosition = new Vector3(unit.transform.localPosition.x,
		                                                       unit.transform.localPosition.y + 10,
		                                                       unit.transform.localPosition.z + 200);
	
		if (m_SelectedUnit != null)
		{
			ChooseUnitsManager.Instance.SetUnitLabelColor(false, (int)ConvertUnitType(m_SelectedUnit.unitType));
		}

		ChooseUnitsManager.Instance.SetUnitLabelColor(true, (int)ConvertUnitType(unit.unitType));
		
		// The pose is captured before any spin is applied, because RotateUnit rebuilds every frame
		// from these values.
		m_SelectedUnitRot = unit.transform.localRotation;
		m_SelectedUnitPos = unit.transform.localPosition;
		m_CurRotDeg = 0;

		m_SelectedUnit = unit;
		
		ShowUnitInfo(m_SelectedUnit);

		ChooseUnitsManager.Instance.SetButtonUpgradeState(ChooseUnitsManager.Instance.CanUpgradeUnit(m_SelectedUnit));

		ChooseUnitsManager.Instance.UpgradeCostLabel.text = ChooseUnitsManager.Instance.GetUpgradeCost(m_SelectedUnit).ToString( );
		// The unit type name plus "Unit" is used as the localization key; the level indexes
		// GameSettings.Instance.UnitLevelsArray.
		ChooseUnitsManager.Instance.UnitNameLabel.text = LocalizationManager.GetText(m_SelectedUnit.unitType.ToString() + "Unit") 
														 + " " + GameSettings.Instance.UnitLevelsArray[m_SelectedUnit.level];
		ChooseUnitsManager.Instance.UnitDescriptionLabel.text = LocalizationManager.GetText(unit.unitType.ToString());
		ChooseUnitsManager.Instance.ShowCaptanBonus(false);
	}
	#endregion

	#region Show units info
	private void ShowUnitInfo(Unit unit)
	{
		int index = 0;
		// Upgrade values are shown only when an upgrade costs more than 0 and a next prefab
		// exists; otherwise every line gets 0 as its upgrade value.
		Unit nextUnit = unit.nextUpgradeCost > 0 && unit.nextUpgradeUnit != null ? unit.nextUpgradeUnit.GetComponent<Unit>() : null;
		
		switch (unit.unitType)
		{
			case UnitClassType.Airplane:
			case UnitClassType.MeleeTank:
			case UnitClassType.RangeTank:
			case UnitClassType.Fighter:
			case UnitClassType.Arta:
			// Combat types get five lines at indexes 0 to 4, and Support gets three lines at
			// indexes 0 to 2.
			showUnitInfoLine(UnitInfoParams.Health, unit.health, nextUnit == null ? 0 : nextUnit.health, index++, unit.nextUpgradeCost);
			showUnitInfoLine(UnitInfoParams.Damage, unit.damage, nextUnit == null ? 0 : nextUnit.damage, index++, unit.nextUpgradeCost);
			showUnitInfoLine(UnitInfoParams.AttackRange, unit.shootRadius, nextUnit == null ? 0 : nextUnit.shootRadius, index++, unit.nextUpgradeCost);
			showUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius, nextUnit == null ? 0 : nextUnit.moveRadius, index++, unit.nextUpgradeCost);
			showUnitInfoLine(UnitInfoParams.Ammo, unit.ammo, nextUnit == null ? 0 : nextUnit.ammo, index++, unit.nextUpgradeCost);
			break;
			
			case UnitClassType.Support:
			showUnitInfoLine(UnitInfoParams.Health, unit.health, nextUnit == null ? 0 : nextUnit.health, index++, unit.nextUpgradeCost);
			showUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius, nextUnit == null ? 0 : nextUnit.moveRadius, index++, unit.nextUpgradeCost);
			// Support units are read as HealUnit to get addHP.
			showUnitInfoLine(UnitInfoParams.RestoreHP, (unit as HealUnit).addHP, nextUnit == null ? 0 : (nextUnit as HealUnit).addHP, index++, unit.nextUpgradeCost);
			break;
			
			default:
			Log.error("Vehicles3D.showUnitInfo unknown unit type {0}", unit.unitType);
			break;
		}
		
		for (; index < m_UnitInfoLines.Count; ++index)
		{
			m_UnitInfoLines[index].Enable (false);
		}
	}

	private void showUnitInfoLine (UnitInfoParams paramInfo, float val, float upValue, int index, int upgradeCost)
	{
		// Indexes arrive consecutively from 0, so adding one line whenever index equals Count
		// keeps the pool large enough.
		if (index >= m_UnitInfoLines.Count)
		{
			m_UnitInfoLines.Add ((Instantiate(UnitInfoLinePrefab) as GameObject).GetComponent<UnitInfoLine> ());
		}

		// Values are scaled to boxes as m_ParamsBoxCount / max * value; with a maximum of 200, a
		// health of 100 gives 8 / 200 * 100 = 4 boxes.
		m_UnitInfoLines [index].Init (index,
		                              PrefabsLibrary.Instance.GetLocalizationParamName (paramInfo),
		                              m_ParamsBoxCount / (float)PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * val,
		                              m_ParamsBoxCount / (float)PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * upValue,
		                              upgradeCost, val);
		m_UnitInfoLines [index].Enable (true);
	}
	#endregion

	#region Create/upgrage units
	private Unit CreateUnit(UnitClassType pType)
	{
		Color color = Color.white;

		// Position and rotation come from the tables at (int)pType, and scale from the table at
		// (int)un.unitType.
		GameObject unit = (GameObject)Instantiate(PrefabsLibrary.Instance.GetUnitPrefab(pType));
		unit.transform.parent = this.gameObject.transform;
		unit.transform.localPosition = unitVehiclesPos[(int)pType];
		unit.transform.Rotate (unitVehiclesRot[(int)pType]);

		Unit un = unit.GetComponent<Unit>();

		MeshRenderer[] meshRenderers = un.GetComponentsInChildren<MeshRenderer>();
		foreach (var mesh in meshRenderers)
		{
			// Reading .material gives each renderer its own material instance, so tinting one
			// model does not tint the shared asset.
			mesh.material.color = color;
		}

		SkinnedMeshRenderer[] skinnedMeshRenderer = un.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var smesh in skinnedMeshRenderer)
		{
			smesh.material.color = color;
		}

		// Disabling the unit and its animation manager stops their per-frame code, so the model
		// stays a static display piece.
		un.enabled = false;
		un.GetComponent<UnitAnimationManager>().enabled = false;
		un.gameObject.transform.localScale = unitVehiclesScale[(int)un.unitType];

		if (un.unitType == UnitClassType.Airplane) un.GetComponent<Airplane>().engine.gameObject.SetActive(false);

		un.UnitShadow.SetActive(false);

		SetRenderQueue renderQueue = un.gameObject.AddComponent<SetRenderQueue>();
		// Render queue 3010 for the model's renderers, applied through SetRenderQueue.
		renderQueue.queue = new[] { 3010 };

		return un;
	}

	/// <summary>
	/// Converts pType through ConvertUnitType and returns the first model of that type, or null
	/// when there is none.
	/// </summary>
	private Unit FindUnitByType(UnitClassType pType)
	{
		foreach (Unit un in UnitObjList)
		{
			if (un.unitType == ConvertUnitType(pType))
			{
				return un;
			}
		}

		return null;
	}

	/// <summary>
	/// Replaces the selected model with a new one built after AddUnitLevel raised its level, stores
	/// it in the same ShowUnitsOrder slot, and selects it.
	/// </summary>
	public void UpgradeUnit()
	{
		UnitClassType unitType = m_SelectedUnit.unitType;
		DestroyObject(m_SelectedUnit.gameObject);

		GameSettings.Instance.AddUnitLevel(unitType);

		Unit unit = CreateUnit(unitType);
		UnitObjList[(int)ConvertUnitType(unitType)] = unit;

		SelectUnit(unit);
	}
	#endregion

	#region Input
	private void UpdateControls()	
	{
		// Acts only when exactly one touch has just ended.
		if (Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Ended))
		{
			UpdateInputClick(Input.touches[0].position);
		}		
	}
		
	private void UpdateInputClick(Vector3 mousePos) 
	{
		Unit unit = GetMouseClickUnit(mousePos);
		if (unit != null)
		{
			// m_ClickEnable blocks further selections until trapDoubleClicks finishes.
			if (m_ClickEnable == true)
			{
				m_ClickEnable = false;
				SelectUnit(unit);

				ChooseUnitsManager.Instance.SelectUnitInBarClickOnModel(unit);
				StartCoroutine(trapDoubleClicks(m_DoubleClickTimeout));
			}

		}
	}
	
	/// <summary>
	/// For timer seconds, a new touch on the unit that was selected at the start adds SelectedUnit
	/// to the bar and then waits another timer period; afterwards taps are accepted again.
	/// </summary>
	IEnumerator trapDoubleClicks (float timer) 
	{
		float endTime = Time.time + timer;
		Unit curUnit = SelectedUnit;

		while( Time.time < endTime ) 
		{ 
			if (Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Began))
			{
				if (curUnit == GetMouseClickUnit(Input.touches[0].position))
				{
					ChooseUnitsManager.Instance.AddUnitToBar(SelectedUnit);
				}
				
				yield return new WaitForSeconds(m_DoubleClickTimeout);
			}
			else
			{
				yield return 0;  // wait one frame
			}
		}

		m_ClickEnable = true;
		yield return 0;
	}

	private Unit GetMouseClickUnit(Vector3 mousePos)
	{
		GameObject clobj = GetMouseClickObject(mousePos);

		if (clobj != null)
		{
			if (clobj.GetComponent<PositionInArray>() == null)
			{
				return null;
			}
			// The collider's PositionInArray index is used directly as the UnitObjList slot.
			int index = GetMouseClickObject(mousePos).GetComponent<PositionInArray>().arrayPosition;
		
			return UnitObjList[index];
		}
		return null;
	}

	/// <summary>
	/// Returns the object of the first collider hit along the main camera ray, or null when nothing
	/// is hit.
	/// </summary>
	private GameObject GetMouseClickObject(Vector3 mousePos)
	{
		Ray ray = Camera.main.ScreenPointToRay(mousePos);
		RaycastHit hit;

		GameObject clobj = null; 
		if (Physics.Raycast(ray, out hit))
		{
			clobj = hit.collider.gameObject;
		}

		return clobj;
	}
	#endregion

	#region Drag
	private void OnMouseButtonDown()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			
			if(Physics.Raycast(ray, out hit))
			{
				// A hit on a model, which carries PositionInArray, arms a model drag; otherwise
				// only a bar cell that holds a unit arms a cell drag.
				PositionInArray pos = hit.collider.gameObject.GetComponent<PositionInArray>();
				if (pos != null)
				{
					DragTimeElapsedHandler += OnModelClickTimeElapsed;

					m_UnitIndexButtonDown = pos.arrayPosition;
					m_WaitDragIcon = true;
					
				}else
				{
					UnitPlace unit = hit.collider.gameObject.GetComponent<UnitPlace>();
					if (unit != null && unit.Unit != null)
					{
						DragTimeElapsedHandler += OnCellClickTimeElapsed;
						m_UnitIndexButtonDown = unit.index;
						m_WaitDragIcon = true;
					}
				}
				
			}
		}
	}

	private void OnMouseButtonPress()
	{
		if (Input.touchCount == 1)
		{
			if (m_CanDragModelIcon || m_CanDragCelllIcon)
			{
				// Moves the icon to the pointer in world x and y and keeps its own z.
				DragUnitObj.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 
				                                             Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 
				                                             DragUnitObj.transform.position.z);
			}
		}
	}

	private void OnMouseButtonUp()
	{
		if(Input.GetMouseButtonUp(0))
		{
			if (m_CanDragModelIcon || m_CanDragCelllIcon)
			{
				Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit = new RaycastHit();

				if(Physics.Raycast(ray, out hit))
				{
					// A model dropped on an open empty cell is added; on an open occupied cell,
					// that cell is emptied first and then the model is added; every model drop
					// raises OnEndUnitDrag.
					if (m_CanDragModelIcon)
					{
						UnitPlace place = hit.collider.gameObject.GetComponent<UnitPlace>();

						if (place != null)
						{
							ResetDrag();
							if (!place.IsClosed)
							{
								if (place.Unit == null)
								{
									ChooseUnitsManager.Instance.AddUnitToBar(SelectedUnit);
									if (OnEndUnitDrag != null)
									{
										OnEndUnitDrag(this);
									}
								}
								else
								{
									ChooseUnitsManager.Instance.RemoveUnitFromBar(place.index);
									ChooseUnitsManager.Instance.AddUnitToBar(SelectedUnit);
									if (OnEndUnitDrag != null)
									{
										OnEndUnitDrag(this);
									}
								}
							}
							else
							{
								if (OnEndUnitDrag != null)
								{
									OnEndUnitDrag(this);
								}
							}
							
						}else
						{
							if (OnEndUnitDrag != null)
							{
								OnEndUnitDrag(this);
							}
						}
					}else
					if (m_CanDragCelllIcon)
					{
						
						UnitPlace place = hit.collider.gameObject.GetComponent<UnitPlace>();
						// A cell dropped on a different open occupied cell swaps unit, icon and
						// level with it; dropped on itself, nothing changes.
						if (place != null && !place.IsClosed && place.Unit != null)
						{
							if (place.index != m_UnitIndexButtonDown)
							{
								Unit temp = ChooseUnitsManager.Instance.EmptyUnitCellsList[m_UnitIndexButtonDown].Unit;
								Texture tempTexture = ChooseUnitsManager.Instance.EmptyUnitCellsList[m_UnitIndexButtonDown].UnitIcon.mainTexture;
								ChooseUnitsManager.Instance.EmptyUnitCellsList[m_UnitIndexButtonDown].Unit = place.Unit;
								ChooseUnitsManager.Instance.EmptyUnitCellsList[m_UnitIndexButtonDown].UnitIcon.mainTexture = place.UnitIcon.mainTexture;
								ChooseUnitsManager.Instance.EmptyUnitCellsList[m_UnitIndexButtonDown].UpdateLevel();

								place.Unit = temp;
								place.UnitIcon.mainTexture = tempTexture;
								place.UpdateLevel();

								ChooseUnitsManager.Instance.SelectUnitCell(place.index);
							}
						}else
						{
						// A cell dropped anywhere else, including an empty or closed cell, is
						// removed from the bar.
						ResetDrag();
						ChooseUnitsManager.Instance.RemoveUnitFromBar(m_UnitIndexButtonDown);
					}
					}
				}
				else
				{
					// When the ray hits nothing, a cell drag removes its unit and a model drag
					// only ends.
					if (m_CanDragCelllIcon)
					{
						ResetDrag();
						ChooseUnitsManager.Instance.RemoveUnitFromBar(m_UnitIndexButtonDown);
					}else
					if (m_CanDragModelIcon)
					{
						if (OnEndUnitDrag != null)
						{
							OnEndUnitDrag(this);
						}
					}
				}
			}
			
			// Every release ends any drag, stops the hold timer and drops any pending handler.
			ResetDrag();
			
			if (m_WaitDragIcon)
			{
				m_WaitDragIcon = false;
				m_CurTimeDragIcon = 0;
			}
			
			if (DragTimeElapsedHandler != null)
			{
				DragTimeElapsedHandler = null;
			}
			
		}
	}
	
	
	/// <summary>
	/// Starts a model drag only if the pointer is still over the model that was pressed, selecting
	/// that model first if it is not already selected.
	/// </summary>
	private void OnModelClickTimeElapsed()
	{
		Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		
		if(Physics.Raycast(ray, out hit))
		{
			PositionInArray place = hit.collider.gameObject.GetComponent<PositionInArray>();
			if (place != null && place.arrayPosition == m_UnitIndexButtonDown)
			{
				// The pressed index is cast to UnitClassType, and FindUnitByType converts it back
				// through ShowUnitsOrder.
				if (SelectedUnit.unitType != ConvertUnitType(m_UnitIndexButtonDown)) SelectUnit((UnitClassType)m_UnitIndexButtonDown);
				
				DragUnitObj.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 
				                                             Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 
				                                             DragUnitObj.transform.position.z);

				// Copies the material once so that changing the icon texture does not affect
				// other widgets that share the original; later drags reuse the copy.
				if (m_DragMaterial == null) DragUnitObj.material = m_DragMaterial = new Material(DragUnitObj.material);
				DragUnitObj.mainTexture = PrefabsLibrary.Instance.GetUnitBG(SelectedUnit.unitType);
				DragUnitObj.enabled = true;
				
				m_CanDragModelIcon = true;
				
				if (OnStartUnitDrag != null)
				{
					OnStartUnitDrag(this);
				}
			}
		}
	}

	/// <summary>
	/// Starts a cell drag only if the pointer is still over the pressed cell and it still holds a
	/// unit; the icon shows that cell's texture.
	/// </summary>
	private void OnCellClickTimeElapsed()
	{
		Ray  ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		
		if(Physics.Raycast(ray, out hit))
		{
			UnitPlace place = hit.collider.gameObject.GetComponent<UnitPlace>();
			if (place != null && place.Unit != null && m_UnitIndexButtonDown == place.index)
			{
				if (SelectedUnit.unitType != place.Unit.unitType) 
				{
					SelectUnit(ConvertUnitType(place.Unit.unitType));
					ChooseUnitsManager.Instance.SelectUnitCell(place.index);
				}
			
				DragUnitObj.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 
				                                             Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 
				                                             DragUnitObj.transform.position.z);

				if (m_DragMaterial == null) DragUnitObj.material = m_DragMaterial = new Material(DragUnitObj.material);
				DragUnitObj.mainTexture = place.UnitIcon.mainTexture;
				DragUnitObj.enabled = true;
				
				m_CanDragCelllIcon = true;
				
			}
		}
	}

	#endregion

	#region Rotate and set

	private void RotateUnit()
	{
		if (m_SelectedUnit != null)
		{
			// Resetting to the rest pose before RotateAround makes the spin absolute: at 20
			// degrees per second, after 1.5 s the model is turned 30 degrees from rest.
			m_SelectedUnit.transform.localPosition = m_SelectedUnitPos;
			m_SelectedUnit.transform.localRotation = m_SelectedUnitRot;
			
			m_CurRotDeg += (m_UnitRotSpeed * Time.deltaTime);

			m_SelectedUnit.transform.RotateAround(unitRotPoint[(int)m_SelectedUnit.unitType], 
			                                             unitRotAxis[(int)m_SelectedUnit.unitType], 
			                                             m_CurRotDeg);

			// Keeps the angle within about one turn, so a long spin does not keep growing it.
			if (m_CurRotDeg > 360) m_CurRotDeg -= 360;
		}
	}

	private void ReturnRotation(Unit unit)
	{
		unit.transform.localPosition = unitVehiclesPos[(int)unit.unitType];
		unit.transform.localRotation = m_SelectedUnitRot; 
		unit.transform.localPosition = m_SelectedUnitPos;
	}

	/// <summary>
	/// Counts the hold time; at m_DragIconWaitTime, it invokes the pending handler once and clears
	/// it.
	/// </summary>
	private void CalculateTimer()
	{
		if ( m_WaitDragIcon )
		{
			m_CurTimeDragIcon += Time.deltaTime;
			if ( m_CurTimeDragIcon >= m_DragIconWaitTime )
			{
				m_WaitDragIcon = false;
				m_CurTimeDragIcon = 0.0f;

				if (DragTimeElapsedHandler != null)
				{
					DragTimeElapsedHandler();
					DragTimeElapsedHandler = null;
				}
			}   
		}  
	}

	private void ResetDrag()
	{
		if (m_CanDragModelIcon)
		{
			m_CanDragModelIcon = false;
		}

		if (m_CanDragCelllIcon)
		{
			m_CanDragCelllIcon = false;
		}

		if (DragUnitObj.enabled)
		{
			DragUnitObj.enabled = false;
		}
	}

	public UnitClassType ConvertUnitType(UnitClassType type)
	{
		return ConvertUnitType((int)type);
	}
	/// <summary>
	/// Maps a ShowUnitsOrder position to the UnitClassType member with the same name; Enum.Parse
	/// throws if no such member exists.
	/// </summary>
	public UnitClassType ConvertUnitType(int index)
	{
		return (UnitClassType)Enum.Parse(typeof(UnitClassType), ((ShowUnitsOrder)index).ToString ());  
	}
	#endregion
}
