/*
 * Fills a unit info window: SetUnit shows the unit's name, level, icon and stat rows chosen by
 * unit type, then per-stat bonus totals, and GetAvaliableBonuses prices each bonus cell and arms
 * its purchase click. Awake publishes the window as the static Instance. SetUnit turns off map
 * moving input and CloseWndHandler turns it back on, so the two go as a pair, while CloseWnd
 * closes without restoring it. OnDestroy frees the icon material copy and raises OnCloseEvent
 * once.
 */
using UnityEngine;
using melritec.unity.cosmo;

namespace melritec.unity.cosmo
{
public class UnitsInfoScreen : BaseWindow {
	
	public static UnitsInfoScreen Instance;
	
	public UIButtonClick Close;
	
	public UILabel Title;
	public UILabel BonusTitle;
	public UILabel BonusInfo;
	
	public UILabel UnitName, UnitLevel;
	
	public UISprite UnitIconBG;
	public UISprite CaptainStar;
	public UITexture UnitIcon;
	
	public UILabel health, hValue;
	public UILabel bonus, bValue;
	public UICellBonus[] BonusCells;
	
	public UnitInfoPrams InfoParams;
	
	// The copy of the icon's material that SetUnit makes; destroyed with the window.
	Material m_IconMaterial;
	
	public delegate void CloseHandler();
	public event CloseHandler OnCloseEvent;
	
	void Awake(){
		Instance = this;
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		transform.localPosition = new Vector3( 0, 0, 1000 );
		transform.localScale = Vector3.one;
		
		Close.AddCallback(CloseWndHandler);
		
		Title.text = LocalizationManager.GetText("UnitsInfoTitle");
		BonusTitle.text = LocalizationManager.GetText("Bonuses");
		BonusInfo.text = LocalizationManager.GetText("Tap");
	}

	public void SetUnit(Unit unit){
		
		InputManager.Instance.EnableMovingInput = false;
		
		// Copying the material first keeps the mainTexture change below on this window's own
		// material rather than on the one it was made from.
		UnitIcon.material = new Material(UnitIcon.material);
		m_IconMaterial = UnitIcon.material;
		UnitIcon.mainTexture = PrefabsLibrary.Instance.GetUnitBG(unit.unitType);
		
		UnitName.text = LocalizationManager.GetText(unit.unitType.ToString() + "Unit");

		
		// unit.level indexes the array directly, so it must lie within the array's bounds.
		UnitLevel.text = GameSettings.Instance.UnitLevelsArray[unit.level];
		
		int infoParamIndx = 0;
		
		// Combat types fill slots 0 to 4 in order; Support fills slots 0 to 2 and must be a
		// HealUnit for the cast; any other type logs an error and fills no slot.
		switch(unit.unitType){
			case UnitClassType.Airplane:
			case UnitClassType.MeleeTank:
			case UnitClassType.RangeTank:
			case UnitClassType.Fighter:
			case UnitClassType.Arta:
			ShowUnitInfoLine(UnitInfoParams.Health, string.Format("{0}/{1}", unit.CurHealth, unit.health), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.Damage, unit.damage.ToString(), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.AttackRange, unit.shootRadius.ToString(), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius.ToString(), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.Ammo, string.Format("{0}/{1}", unit.CurAmmo, unit.ammo), infoParamIndx++);
			break;
			case UnitClassType.Support:
			ShowUnitInfoLine(UnitInfoParams.Health, string.Format("{0}/{1}", unit.CurHealth, unit.health), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.MoveRange, unit.moveRadius.ToString(), infoParamIndx++);
			ShowUnitInfoLine(UnitInfoParams.RestoreHP, ((HealUnit)unit).addHP.ToString(), infoParamIndx++);
			break;
			default:
				Log.error("UnitsInfoScreen.SetUnit unknown unit type {0}", unit.unitType);
			break;
		}
		
		ShowUnitBonusInfoLine(unit.GetParamBonuses(), unit.GetPickedBonus());
		
		
	}
	/// <summary>
	/// Shows the unit info line.
	/// </summary>
	/// <param name='paramInfo'>
	/// Parameter info.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	/// <param name='index'>
	/// Index.
	/// </param>
	public void ShowUnitInfoLine(UnitInfoParams paramInfo, string value, int index)
	{
		InfoParams.ParamNameLabels[index].gameObject.SetActive(true);
		InfoParams.ParamValueLabels[index].gameObject.SetActive(true);
		
		InfoParams.ParamNameLabels[index].text = LocalizationManager.GetText(PrefabsLibrary.Instance.GetParamName(paramInfo) + "ParamName");
		InfoParams.ParamValueLabels[index].text = value;
	}
	

	/// <summary>
	/// Reads indices 0 to 5 of both arrays and of BonusValueLabels, so each needs at least six
	/// entries. For example base 1 and picked 2 shows "(3)"; when neither is above zero the label
	/// is left as it was.
	/// </summary>
	public void ShowUnitBonusInfoLine(int[] bonuses, int[] pickedBonuses)
	{
		for(int i = 0; i < 6; i++){
			int value = bonuses[i] + pickedBonuses[i];
			if(bonuses[i] > 0 || pickedBonuses[i] > 0) {
				InfoParams.BonusValueLabels[i].gameObject.SetActive(true);
				InfoParams.BonusValueLabels[i].text = string.Format("({0})", value);
			}
		}
	}

	public void GetAvaliableBonuses(Unit unit){
		if(BonusCells == null){
			Debug.LogError("BonusCells not assigned");
			return;
		}

		for(int i = 0; i < BonusCells.Length; i++){ //6 обычных бонусов-----------

			if(BonusCells[i] == null){
				Debug.LogError("BonusCell " + i + " is null in UnitInfoScreen");
				return;
			}

			// The for variable is shared by all iterations, so the click delegate captures this
			// per-iteration copy to act on its own cell.
			int cellIndex = i;

			int AvaliableIndex = BonusIsAvaliable(BonusCells[i].BonusType, unit);

			BonusCells[i].Name.text = LocalizationManager.GetText(BonusCells[i].BonusType + "Name");

			if(AvaliableIndex >= 0){

				// Mission Id is one-based. Example: base cost 100, additional cost 50 and a
				// special bonus give 100 + 50 = 150; with BoughtBonusCount 2 the shown price is
				// 300, and a count of zero makes it 0.
				int price = MissionsInfo.MissionReward[Mission.Instance.Id - 1].BasicBonusCost;
				if(unit.AvaliableBonuses[AvaliableIndex].isSpecialCost){
					price += (int)(price * MissionsInfo.MissionReward[Mission.Instance.Id - 1].AdditionalBonusCost / 100f);
				}
				price = price * Mission.Instance.BoughtBonusCount;
				
				BonusCells[i].Cost.text = price.ToString();

				if(price <= GameSettings.Instance.Money){

					// && binds tighter than ||, so this greys out a Health bonus when health is
					// full or a Reload bonus when ammo is full.
					if(BonusCells[i].BonusType == BonusInfoParam.Health && (unit.CurHealth == unit.health) ||
						BonusCells[i].BonusType == BonusInfoParam.Reload && (unit.CurAmmo == unit.ammo)
					){
						SetNonActiveCell (i);
						continue;
					}

					// On click the unit buys the bonus at the price computed here, the money bar
					// refreshes and the window closes through CloseWndHandler, which restores
					// moving input.
					BonusCells[cellIndex].GetComponent<UIButtonClick>().OnMouseUpClick += delegate {
						unit.BuyBonus(BonusCells[cellIndex].BonusType, price);
						UIInfoBar.Instance.RefreshMoney();
						CloseWndHandler();
					};
				}else{
					SetNonActiveCell(i);
				}
			}else{
				SetNonActiveCell(i);
			}
		} // for
	}

	/// <summary>
	/// Returns the index of the first entry in unit.AvaliableBonuses with the given type, or -1
	/// when none matches.
	/// </summary>
	public int BonusIsAvaliable(BonusInfoParam bonusType, Unit unit){
		for(int i = 0; i < unit.AvaliableBonuses.Length; i++){
			if(unit.AvaliableBonuses == null){
				Debug.LogError("AvaliableBonuses is null in UnitInfoScreen");
				break;
			}
			if(unit.AvaliableBonuses[i].BonusType == bonusType){
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Marks a cell unavailable by switching to its "_non active" sprite and hiding the price and
	/// its background.
	/// </summary>
	public void SetNonActiveCell(int index){
		UISprite spr = BonusCells[index].GetComponent<UISprite>();
		spr.spriteName += "_non active";

		BonusCells[index].Cost.gameObject.SetActive(false);
		BonusCells[index].CostBG.gameObject.SetActive(false);
	}

	void OnDestroy(){
		if (m_IconMaterial != null) {
			Destroy(m_IconMaterial);
		}
		// Clearing the event after raising it means listeners run at most once.
		if(OnCloseEvent != null)
		{
			OnCloseEvent();
			OnCloseEvent = null;
		}
	}
	
	public override void CloseWndHandler()
	{
		InputManager.Instance.EnableMovingInput = true;
		UIButtonClick.GUIClicked = false;
		
		base.CloseWndHandler();
	}
	
	public void CloseWnd()
	{
		base.CloseWndHandler();
	}

}

[System.Serializable]
public class UnitInfoPrams {
	public UILabel[] ParamNameLabels;
	public UILabel[] ParamValueLabels;
	public UILabel[] BonusValueLabels;
}
}
