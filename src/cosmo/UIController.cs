/*
 * Builds and keeps up the on-screen row of unit icons, which is either a full row or a single
 * minimized view. AddUnit places one icon per unit in the UnitsPosition slot given by the order of
 * addition, and UpdateHealth and UpdateAmmo refresh whichever icons hold a given unit. Selection
 * moves the one ActiveIcon ring onto a unit's icon, and tapping an icon that already has the ring
 * opens the info screen. Minimize and Maximize start two timed phases run by Update: the later
 * icons slide, and the minimized view scales. Both phases share m_CurTime, and moving input stays
 * off until the second phase ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo {
	public class UIController: MonoBehaviour 
	{
		public static UIController Instance;
		public List<Vector3> UnitsPosition;
		public GameObject UnitPrefab;
		public GameObject BulletPrefab;
		public float BulletOffsetX;
		public GameObject ActiveIcon;//Circle around hero icon when it is selected, will be moved from icon to icon
		public GameObject CellPrefab;
		
		private bool m_Maximized = true;
		public bool Maximized {
			get {return m_Maximized;}
			set {m_Maximized = value;}
		}
		public Unit selectedUnit;
		public UISprite MinimizeSprite;
		public UnitView MinimizedUnitView;
		
		private bool m_Animating = false;
		private bool m_Scaling = false;
		
		/// <summary>
		/// m_CurTime is shared by both phases and reset to zero when a phase ends, and m_TotalTime
		/// is the length of each phase in seconds.
		/// </summary>
		private float m_CurTime = 0f;
		private float m_TotalTime = 0.25f;
		private float m_StartPos = 0f;
		private float m_DestPos = 0f;
		/// <summary>
		/// This is the x that icons after the first slide to while minimized; Awake overwrites it
		/// with the negated x of the first slot.
		/// </summary>
		private float m_MinimizedUnitsPosition = -75f;
		
		private float m_StartScale = 0f;
		private float m_DestScale = 0f;
		private Vector3	m_StartScalePos = Vector3.zero;
		private Vector3	m_DestScalePos = Vector3.zero;
		
		/// <summary>
		/// This is the unit shown and ringed in the minimized view; SelectUnit compares against it
		/// to tell a repeat tap from a new choice.
		/// </summary>
		private Unit m_Unit;
		// The minimized view's copy of its icon material, destroyed when the next one is made.
		private Material m_MinimizedIconMaterial;
		
		/// <summary>
		/// Icons are kept in AddUnit order, so an index here is also the icon's UnitsPosition slot
		/// and its button param.
		/// </summary>
		private List<UnitView>	UnitsViewList;
		
		
		private void Awake()
		{
			if (ActiveIcon  != null) {
				ActiveIcon.gameObject.SetActive(false);
			}
			
			UIController.Instance = this;
			
			if (MinimizedUnitView != null) {
				// The minimized view starts on the first slot, so UnitsPosition must have an entry
				// here; for example, a first slot at x 75 gives a slide target of -75.
				MinimizedUnitView.transform.localPosition = UnitsPosition[0];
				m_MinimizedUnitsPosition = -UnitsPosition[0].x;
				
				MinimizedUnitView.gameObject.GetComponent<UIButtonClick>().OnMouseUpClick +=
							new UIButtonClick.MouseUpClickHeadler(MinimizeUnitViewClickHandler);
			}
			UnitsViewList = new List<UnitView>(5);
		}
		
		public void AddUnit(Unit unit)
		{
			GameObject iconGO = NGUITools.AddChild(this.gameObject, UnitPrefab);
			// The slot is the current icon count, so UnitsPosition needs at least as many entries
			// as units added, or this index throws.
			iconGO.transform.localPosition = UnitsPosition[UnitsViewList.Count];
			iconGO.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);//Makes hero icon bigger
			
			UnitView view = iconGO.GetComponent<UnitView>();
			view.UnitReference = unit;
			view.IsDeath = false;
			view.UnitLevelLavel.text = GameSettings.Instance.UnitLevelsArray[unit.level];
			// The material is copied so that setting this icon's texture does not change other
			// icons that share the prefab's material.
			view.UnitIcon.material = new Material(view.UnitIcon.material);
			view.UnitIcon.material.mainTexture = PrefabsLibrary.Instance.GetUnitBG(unit.unitType);
			
			if (unit.isCaptain) {
				view.CaptainStar.gameObject.SetActive(true);
			}
			
			UIButtonClick button = iconGO.gameObject.GetComponent<UIButtonClick>();
			// The button carries its icon's index in the list.
			button.param = UnitsViewList.Count;
			button.OnMouseUpClick += new UIButtonClick.MouseUpClickHeadler(OnClick);
			
			UnitsViewList.Add(view);
			
			// The bars are filled at once, after the view is in the list, because both updates
			// look units up through the list.
			UpdateAmmo(unit);
			UpdateHealth(unit);
		}
		
		/// <summary>
		/// Scans the icons in order, skipping dead or locked units. The first one left is selected
		/// and the camera moves to it, unless the ring already sits on that icon; then nothing
		/// changes.
		/// </summary>
		public void SelectFirstUnit() {
			for (int i=0;i<UnitsViewList.Count;i++) 
			{
				if ((UnitsViewList[i].UnitReference.IsDead)||(UnitsViewList[i].UnitReference.LockUnit)) 
				{
					continue;	
				}
				
				// Positions are compared as Vector2 so the ring's own z does not matter.
				if ((Vector2)ActiveIcon.transform.position == 
					(Vector2)UnitsViewList[i].UnitIcon.transform.position) {
					return;
				}
				
				InputManager.Instance.SelectUnit(UnitsViewList[i].UnitReference, true);
				UnitsViewList[i].UnitReference.MoveCameraToUnit();
				break;
			}
		}
		
		/// <summary>
		/// Runs the same scan as the other overload, but selects the unit passed in, when it is not
		/// null, and moves the camera to pos instead of to the found unit.
		/// </summary>
		public void SelectFirstUnit(Vector3 pos, Unit unit) {
			for (int i=0;i<UnitsViewList.Count;i++) 
			{
				if ((UnitsViewList[i].UnitReference.IsDead)||(UnitsViewList[i].UnitReference.LockUnit)) 
				{
					continue;	
				}
				
				if ((Vector2)ActiveIcon.transform.position == 
					(Vector2)UnitsViewList[i].UnitIcon.transform.position) {
					return;
				}
				
				if (unit != null) {
					InputManager.Instance.SelectUnit(unit, true);
				}
				UnitsViewList[i].UnitReference.MoveCameraToPosition(pos);
				break;
			}
		}
		
		//Makes visible unit icon around cur unit on UI
		public void SelectUnit(Unit unit)
		{
			if (ActiveIcon == null) { //Not inited yet
				return;	
			}
			
			// In the full row, every icon holding the unit is handled: the first tap moves the
			// ring there, and a tap where the ring already is opens the info screen.
			if (m_Maximized) {
				for (int i = 0; i < UnitsViewList.Count; i++) {
					if (unit == UnitsViewList[i].UnitReference) {
						if (!ActiveIcon.gameObject.activeSelf) {
							ActiveIcon.gameObject.SetActive(true);
						}
						//Icon was already selected - open info screen
						if ((Vector2)ActiveIcon.transform.position == (Vector2)UnitsViewList[i].UnitIcon.transform.position) {
							// The info screen is opened only while CheckMissionStatus(null)
							// returns true.
							if (!Mission.Instance.CheckMissionStatus(null)) 
							{
								return;
							}
						
							InputManager.Instance.ShowInfoScreen(unit);
						} else { //First time to select icon
							// The ring keeps its own z and takes only the icon's x and y.
							ActiveIcon.transform.position = new Vector3(UnitsViewList[i].UnitIcon.transform.position.x, 
								UnitsViewList[i].UnitIcon.transform.position.y, ActiveIcon.transform.position.z);
						}
					}
				}
			} else {
				// While minimized there is a single icon: a repeat tap on the same unit opens the
				// info screen, and any other unit is swapped into the minimized view.
				if (!ActiveIcon.gameObject.activeSelf) {
					ActiveIcon.gameObject.SetActive(true);
				}
				if ((Vector2)ActiveIcon.transform.position == (Vector2)MinimizedUnitView.UnitIcon.transform.position
					&& unit == m_Unit) {
					if ((Vector2)ActiveIcon.transform.position == (Vector2)MinimizedUnitView.UnitIcon.transform.position) {
						if (!Mission.Instance.CheckMissionStatus(null)) 
						{
							return;
						}
						
						InputManager.Instance.ShowInfoScreen(unit);
					}
				} else {
					ActiveIcon.transform.position = new Vector3(MinimizedUnitView.UnitIcon.transform.position.x,MinimizedUnitView.UnitIcon.transform.position.y, 
						ActiveIcon.transform.position.z);
						
						m_Unit = unit;
						MinimizedUnitView.UnitReference = unit;
						SetMinimizeUnit(m_Unit);
						MinimizedUnitView.CaptainStar.gameObject.SetActive(unit.isCaptain);
				}
			}
		}
		
		public void UnSelectUnit()
		{
			ActiveIcon.gameObject.SetActive(false);
			// Hiding also puts the ring back at x and y zero, keeping its z.
			ActiveIcon.transform.position = new Vector3(0f, 0f, ActiveIcon.transform.position.z);
			if (m_Unit != null) {
				m_Unit = null;
			}
		}
		
		public void UpdateHealth(Unit unit)
		{
			for (int i = 0; i < UnitsViewList.Count; i++) {
				if (unit == UnitsViewList[i].UnitReference) {
					// The IsDeath flag makes the grey death look apply only once per icon, and a
					// ringed dead icon loses its selection.
					if ((unit.IsDead)&&(!UnitsViewList[i].IsDeath)) {
						UnitsViewList[i].IsDeath = true;
						UnitsViewList[i].UnitIcon.GetComponent<UITexture>().color = Color.grey;
						UnitsViewList[i].UnitIconBG.spriteName="Unit View BG Death";	
						UnitsViewList[i].DeathIcon.gameObject.SetActive(true);
						
						if ((Vector2)ActiveIcon.transform.position == 
							(Vector2)UnitsViewList[i].UnitIcon.transform.position) {
							UnSelectUnit();
						}
					}
					
					// For example, 30 of 120 health gives a fill of 0.25 and the label "25"; the
					// int cast truncates, so 40 of 120 shows "33".
					float val = ((float) unit.CurHealth) / ((float) unit.health);
					UnitsViewList[i].HealtBarFG.fillAmount = val;
					UnitsViewList[i].HealthCountLabel.text = ((int) ((((float) unit.CurHealth) / ((float) unit.health)) * 100)).ToString();
				}
			}
			
			// The minimized view is refreshed only while minimized and only if it shows this unit.
			if (!m_Maximized) {
				if (unit == MinimizedUnitView.UnitReference) {
					if ((unit.IsDead)&&(!MinimizedUnitView.IsDeath)) {
						MinimizedUnitView.IsDeath = true;
						MinimizedUnitView.UnitIcon.GetComponent<UITexture>().color = Color.grey;
						MinimizedUnitView.UnitIconBG.spriteName="Unit View BG Death";	
						MinimizedUnitView.DeathIcon.gameObject.SetActive(true);
						
						if ((Vector2)ActiveIcon.transform.position == 
							(Vector2)MinimizedUnitView.UnitIcon.transform.position) {
							UnSelectUnit();
						}
					}
					
					float val = ((float) unit.CurHealth) / ((float) unit.health);
					MinimizedUnitView.HealtBarFG.fillAmount = val;
					MinimizedUnitView.HealthCountLabel.text = ((int) ((((float) unit.CurHealth) / ((float) unit.health)) * 100)).ToString();
				}
			}
		}
		
		public void UpdateAmmo(Unit unit)
		{
			for (int i = 0; i < UnitsViewList.Count; i++) {
				if (unit == UnitsViewList[i].UnitReference) {
					// For example, 3 of 6 ammo gives a half-filled bar and the label "X3".
					float val = ((float) unit.CurAmmo) / ((float) unit.ammo);
					UnitsViewList[i].AmmoBarFG.fillAmount = val;
					UnitsViewList[i].BulletCountLabel.text = "X" + unit.CurAmmo;
				}
			}
			
			if (!m_Maximized) {
				if (unit == MinimizedUnitView.UnitReference) {
					float val = ((float) unit.CurAmmo) / ((float) unit.ammo);
					MinimizedUnitView.AmmoBarFG.fillAmount = val;
					MinimizedUnitView.BulletCountLabel.text = "X" + unit.CurAmmo;
				}
			}
		}
		
		public void UnitIsLocked(UnitView unitView, BaseUnit unit)
		{
			// Lock state is drawn only in scenes that have a hostage; otherwise the icon is left
			// as it is.
			if (SceneManager.Instance.hasHostage) {
				if(unit.LockUnit) {
					//player unit is locked
					unitView.UnitIcon.GetComponent<UITexture>().color = Color.gray;
					// Turning off the collider on the icon's parent stops clicks on a locked unit,
					// and a ringed locked icon loses its selection.
					unitView.UnitIcon.transform.parent.collider.enabled = false;
					if ((Vector2)ActiveIcon.transform.position == 
						(Vector2)unitView.UnitIcon.transform.position) {
						UnSelectUnit();
					}
				}
				else
				{							
					unitView.UnitIcon.GetComponent<UITexture>().color = Color.white;
					unitView.UnitIcon.transform.parent.collider.enabled = true;												
				}
			}
		}
		
		public UnitView GetCellView(int index)
		{
			// The index follows AddUnit order, and an index outside the list throws.
			return UnitsViewList[index];
		}
		
		/// <summary>
		/// Runs the phases in reverse order from Minimize: the minimized view first scales from
		/// 1.25 back to 1 and returns to the first slot, and then the other icons slide back.
		/// </summary>
		public void Maximize()
		{
			m_Maximized = true;
			InputManager.Instance.UnSelectUnit(InputManager.Instance.GetSelectedUnit());
			InputManager.Instance.Maximize.gameObject.SetActive(false);
			
			MinimizeSprite.flip = UIBasicSprite.Flip.Nothing;
			
			m_StartPos = m_MinimizedUnitsPosition;
			m_DestPos = UnitsPosition[0].x;
			
			m_StartScalePos = MinimizedUnitView.transform.localPosition;
			m_DestScalePos = UnitsPosition[0];
			
			m_StartScale = 1.25f;
			m_DestScale = 1f;
			
			// The ring takes its final scale at once instead of animating.
			ActiveIcon.transform.localScale = new Vector3(m_DestScale, m_DestScale, 
				m_DestScale);
				
			InputManager.Instance.EnableMovingInput = false;
			m_Scaling = true;
		}
		
		public void Minimize()
		{
			m_Maximized = false;
			InputManager.Instance.UnSelectUnit(InputManager.Instance.GetSelectedUnit());
			InputManager.Instance.Maximize.gameObject.SetActive(false);
			
			// The minimized view always starts on the first unit of the player's faction.
			SetMinimizeUnit(SceneManager.Instance.factions[(int)Faction.Self].Units[0]);
			MinimizeSprite.flip = UIBasicSprite.Flip.Both;
			MinimizedUnitView.gameObject.SetActive(true);
			
			// The first icon is hidden while minimized, because the minimized view takes its
			// place.
			UnitsViewList[0].gameObject.SetActive(false);
			
			m_StartPos = UnitsPosition[0].x;
			m_DestPos = m_MinimizedUnitsPosition;
			
			m_StartScalePos = MinimizedUnitView.transform.localPosition;
			// Only x and y are set as the scaling target, so the view keeps its z.
			m_DestScalePos = new Vector3(95,280, m_StartScalePos.z);
			
			m_StartScale = 1f;
			m_DestScale = 1.25f;
			
			ActiveIcon.transform.localScale = new Vector3(m_DestScale, m_DestScale, 
				m_DestScale);
			
			InputManager.Instance.EnableMovingInput = false;
			m_Animating = true;
		}
		
		private void Update()
		{
			// Minimize starts with this slide phase; when it ends, the scaling phase begins in the
			// same frame because the block below runs next.
			if (m_Animating) {
				m_CurTime += Time.deltaTime;
				AnimateUnitViewMoving(m_CurTime);
				// The ratio can pass 1 on the last frame; Lerp clamps it, so icons stop exactly on
				// their target.
				if (m_CurTime >= m_TotalTime) {
					m_Animating = false;
					m_CurTime = 0f;
					if (!m_Maximized) {
						m_Scaling = true;
					} else {
						InputManager.Instance.EnableMovingInput = true;
						InputManager.Instance.Maximize.gameObject.SetActive(true);
					}
				}
			}
			if (m_Scaling) {
				m_CurTime += Time.deltaTime;
				// For example, with m_TotalTime 0.25, at 0.1 seconds the view is 40% of the way
				// from the start to the target position and scale.
				MinimizedUnitView.transform.localPosition = Vector3.Lerp(m_StartScalePos, m_DestScalePos, m_CurTime / m_TotalTime);
				MinimizedUnitView.transform.localScale = Vector3.Lerp(new Vector3(m_StartScale, m_StartScale, m_StartScale), 
						new Vector3(m_DestScale, m_DestScale, m_DestScale), m_CurTime / m_TotalTime);
				if (m_CurTime >= m_TotalTime) {
					m_Scaling = false;
					m_CurTime = 0f;
					// After Maximize's scaling phase, the full row returns and the slide phase
					// starts on the next frame. After Minimize, this is the last phase, so input
					// comes back on.
					if (m_Maximized) {
						MinimizedUnitView.gameObject.SetActive(false);
						UnitsViewList[0].gameObject.SetActive(true);
						m_Animating = true;
					} else {
						InputManager.Instance.EnableMovingInput = true;
						InputManager.Instance.Maximize.gameObject.SetActive(true);
					}
				}
			}
			
		}
		
		private void SetMinimizeUnit(Unit unit)
		{
			MinimizedUnitView.UnitReference = unit;
			MinimizedUnitView.UnitLevelLavel.text = GameSettings.Instance.UnitLevelsArray[unit.level];
			// The new copy is made from the material shown before, so the old one is destroyed
			// only after the copy exists.
			Material shownBefore = m_MinimizedIconMaterial;
			MinimizedUnitView.UnitIcon.material = new Material(MinimizedUnitView.UnitIcon.material);
			m_MinimizedIconMaterial = MinimizedUnitView.UnitIcon.material;
			if (shownBefore != null) {
				Destroy(shownBefore);
			}
			MinimizedUnitView.UnitIcon.material.mainTexture = PrefabsLibrary.Instance.GetUnitBG(unit.unitType);
			
			MinimizedUnitView.CaptainStar.gameObject.SetActive(unit.isCaptain);
			
			// The death look of the unit shown before is taken off; UpdateHealth puts it back on
			// for a dead unit.
			if (MinimizedUnitView.IsDeath) {
				MinimizedUnitView.IsDeath = false;
				MinimizedUnitView.UnitIcon.GetComponent<UITexture>().color = Color.white;
				MinimizedUnitView.UnitIconBG.spriteName="Unit View BG";
				MinimizedUnitView.DeathIcon.gameObject.SetActive(false);
			}
			
			// UpdateAmmo and UpdateHealth only touch the minimized view once m_Maximized is false,
			// which Minimize sets before calling here.
			UpdateAmmo(unit);
			UpdateHealth(unit);
		}
		
		private void AnimateUnitViewMoving(float curTime)
		{
	        // Index 0 is skipped because that icon is hidden or replaced. Every later icon gets
	        // the same x and keeps its own y and z.
	        for (int i = 1; i < UnitsViewList.Count; i++) {
				UnitsViewList[i].transform.localPosition = new Vector3(
					Mathf.Lerp(m_StartPos, m_DestPos, curTime / m_TotalTime),
					UnitsViewList[i].transform.localPosition.y,
					UnitsViewList[i].transform.localPosition.z);
			}
		}
		
		private void ShowBulletText(int unitIndex, bool isShow) {
			if (isShow) {
				UnitsViewList[unitIndex].BulletCountLabel.gameObject.SetActive(true);
			} else {
				// Hiding also clears the label's text.
				UnitsViewList[unitIndex].BulletCountLabel.text = string.Empty;
				UnitsViewList[unitIndex].BulletCountLabel.gameObject.SetActive(false);
			}
		}
		
		private void OnClick()
		{
			// Clicks are ignored while moving input is off, which covers the minimize and maximize
			// animations, and on dead icons.
			if ((InputManager.Instance.EnableMovingInput) && (!UnitsViewList[UIButtonClick.difficultyLevel].IsDeath)) {
				Unit unit = UnitsViewList[UIButtonClick.difficultyLevel].UnitReference;
				// The camera moves only when the unit is not already on camera.
				if (!unit.UnitOnCamera()) {
					unit.MoveCameraToUnit();
				}
				InputManager.Instance.SelectUnit(unit, true);
				selectedUnit = unit;
			}
		}
		
		private void MinimizeUnitViewClickHandler() {
			// A dead unit in the minimized view is not selected.
			if ((InputManager.Instance.EnableMovingInput) && (!MinimizedUnitView.IsDeath)) {
					Unit unit = MinimizedUnitView.UnitReference;
				// The camera moves only when the unit is not already on camera, as it does for
				// full-row clicks.
				if (!unit.UnitOnCamera()) {
					unit.MoveCameraToUnit();
				}
				InputManager.Instance.SelectUnit(unit, true);
				selectedUnit = unit;
			}

		}
		
	}
}
