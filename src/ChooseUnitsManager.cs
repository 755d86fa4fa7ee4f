using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;
using melritec.unity.cosmo.achivements;

/// <summary>
/// Выбор юнитов для сцены - первоначально подразумевалась только
/// установка призеров
/// </summary>
public class ChooseUnitsManager: BaseSceneWindow
{
    /// <summary>
    /// Максимальное кол-во призеров
    /// </summary>
    const int m_MaxUnitCount = 5;

    public static ChooseUnitsManager Instance;

    public delegate void AddUnitHandler(object sender);

    /// <summary>
    /// Вызывать обработчик при добавлении юнита в слот
    /// Нужно для запуска обучалки
    /// </summary>
    public event AddUnitHandler OnAddUnitToCell;

    public GameObject settingsPrefab;

    public GameObject prefabsLibraryPrefab;

    public GameObject AchivePrefab;

    public GameObject WindowsManagerPrefab;
    /// <summary>
    /// Префаб иконки юнита
    /// </summary>
    public GameObject UnitIconPrefab;
    /// <summary>
    /// Префаб пустого слота
    /// </summary>
    public UnitPlace EmptyCellPrefab;
    /// <summary>
    /// Префаб слота для бота
    /// </summary>
    public UnitPlace CaptainCellPrefab;
    /// <summary>
    /// Префаб закрытого слота
    /// </summary>
    public UnitPlace ClosedCellPrefab;
    /// <summary>
    /// Кнопка назад
    /// </summary>
    public UIButtonClick ButtonBack;
    /// <summary>
    /// Кнопка начать игру
    /// </summary>
    public UIButtonClick ButtonPlay;
    /// <summary>
    /// Кнопка улучшить юнита
    /// </summary>
    public UIButtonClick ButtonUpgrade;
    /// <summary>
    /// Кнопка начать игру - не активна
    /// </summary>
    public GameObject ButtonPlayNotActive;
    /// <summary>
    /// Кнопка улучшить юнита - не активна
    /// </summary>
    public GameObject ButtonUpgradeNotActive;

    public Camera AchivementCamera;
    /// <summary>
    /// Звук удаления/добавления юнита в бар
    /// </summary>
    public AudioSource AddRemoveUnitSound;
    /// <summary>
    /// Спрайт - иконка бота
    /// </summary>
    public GameObject CapStarObj;
    /// <summary>
    /// Текст заголовка
    /// </summary>
    public UILabel TitleLabel;
    /// <summary>
    /// Текст на кнопке ВЫБРАТЬ
    /// </summary>
    public UILabel ButtonUpgradeLabel;
    /// <summary>
    /// Текст на кнопке ВЫБРАТЬ - не активна
    /// </summary>
    public UILabel ButtonUpgradeLabelNotActive;
    /// <summary>
    /// Текст на кнопке ИГРАТЬ
    /// </summary>
    public UILabel ButtonPlayLabel;
    /// <summary>
    /// Текст на кнопке ИГРАТЬ - не активна
    /// </summary>
    public UILabel ButtonPlayLabelNotActive;
    /// <summary>
    /// Текст бабла
    /// </summary>
    public UILabel TotalMoneyLabel;

    /// <summary>
    /// Текст улучшения стоимости юнита
    /// </summary>
    public UILabel UpgradeCostLabel;
    /// <summary>
    /// Текст имени юнита
    /// </summary>
    public UILabel UnitNameLabel;
    /// <summary>
    /// Текст описания юнита
    /// </summary>
    public UILabel UnitDescriptionLabel;
    /// <summary>
    /// Объект - родитель всяких мелочей
    /// </summary>
    public GameObject MainParentObj;
    /// <summary>
    /// Объект - красная рамка вокруг одного из слотов призера
    /// </summary>
    public GameObject UnitCellSelectionObj;
    /// <summary>
    /// Лейбы с числом доступных юнитов каждого типа
    /// </summary>
    public UILabel[] UnitsCountLabels;

    /// <summary>
    /// Цвет выбранного лейбла
    /// </summary>
    private Color m_SelectedColor = new Color(0x0f / 255f, 0xbf / 255f, 0x1f / 255f, 255f/255f);

    /// <summary>
    /// Список пустых слотов
    /// </summary>
    private List<UnitPlace> m_EmptyUnitCellsList = new List<UnitPlace>();

    /// <summary>
    /// Кол-во открытых слотов для юнитов
    /// </summary>
    private int m_UnitTypeAvailableCount;

    private int m_TouchC;
    /// <summary>
    /// Бонусы бота показаны или нет
    /// </summary>
    private bool m_CapBonusIsShowed;
    /// <summary>
    /// Цвет лейблов
    /// </summary>
    private Color m_LabelColor;
    /// <summary>
    /// Кол-во доступных юнитов каждого типа
    /// </summary>
    private int[] m_EachUnitTypeAvailableCount;

    /// <summary>
    /// На каких миссиях раскрывается возможность иметь 2-5 юнитов
    /// </summary>
    private int[] m_CellAreOpenedOnMissionsData = {2, 3, 4, 5, 6};

    #region Properties
    /// <summary>
    /// Кол-во доступных юнитов каждого типа
    /// </summary>
    public int[] EachUnitTypeAvailableCount
    {
        get
        {
            return m_EachUnitTypeAvailableCount;
        }
        set
        {
            m_EachUnitTypeAvailableCount = value;
        }
    }
    /// <summary>
    /// Список пустых слотов
    /// </summary>
    public List<UnitPlace> EmptyUnitCellsList
    {
        get
        {
            return m_EmptyUnitCellsList;
        }
    }
    #endregion

    #region Base
    /// <summary>
    /// Проиндексировать юнитов, вызвать утилиты, вызвать НЕПРЯМОЙ синглтон
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        Instance = this;
        // The mission selection screen's objects are destroyed here, so they do not stay alive
        // alongside this scene.
        if(SelectMission.Instance != null)
        {
            Destroy(SelectMission.Instance.MainParent);
        }
        
        Utils.InitLog();
        // The singletons are created here, before Start, which uses GameSettings and
        // WindowsManager.
        Utils.createSingleton("GameSettingsGO", settingsPrefab);
        Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
        Utils.createSingleton("AchivePrefab", AchivePrefab);

        Utils.createSingleton("WindowsManager", WindowsManagerPrefab);

        EachUnitTypeAvailableCount = new int[MissionsInfo.CurMission.awailable.Length];
        // The mission's stock is copied, so decrementing counts on this screen leaves
        // MissionsInfo.CurMission.awailable untouched.
        MissionsInfo.CurMission.awailable.CopyTo(EachUnitTypeAvailableCount, 0);
        m_UnitTypeAvailableCount = MissionsInfo.CurMission.unitsCount;

        AddRemoveUnitSound.volume = GameSettings.SoundVolume;
    }

    /// <summary>
    /// Вызвать очистку, локализацию, построения бара и подключить кнопки
    /// </summary>
    void Start()
    {
        WindowsManager.Instance.ClearStack();
        Localize();
        SetCallback();
        CreateCells();
    }
    #endregion

    #region Initialize Methods
    /// <summary>
    /// установка локализации
    /// </summary>
    private void Localize()
    {
        TitleLabel.text = LocalizationManager.GetText("ChooseUnitsTitle");
        ButtonUpgradeLabel.text = LocalizationManager.GetText("ChooseUnitsUpgrade");
        ButtonUpgradeLabelNotActive.text = LocalizationManager.GetText("ChooseUnitsUpgrade");
        ButtonPlayLabel.text = LocalizationManager.GetText("ChooseUnitsPlay");
        ButtonPlayLabelNotActive.text = LocalizationManager.GetText("ChooseUnitsPlay");
    }

    /// <summary>
    /// Подключение кнопок
    /// </summary>
    private void SetCallback()
    {
        ButtonUpgrade.AddCallback(ButtonUpgradeHanlder);
        ButtonPlay.AddCallback(ButtonPlayHanlder);
        ButtonBack.AddCallback(CloseWndHandler);
        ButtonPlay.gameObject.SetActive(false);
        TotalMoneyLabel.text = GameSettings.Instance.Money.ToString();
    }

    /// <summary>
    /// Создание ячеек для юнитов - призеров
    /// </summary>
    private void CreateCells()
    {
        // Slot i sits at x = -350 + 175 * i, so the five slots fall at -350, -175, 0, 175 and 350
        // on one row.
        var FirstPlacePosition = new Vector3(-350f, -215f, -10f);
        var progressStep = 175f;

        for (int i = 0; i < m_UnitTypeAvailableCount; ++i)
        {
            // Slot 0 always uses the captain prefab, and selecting slot 0 shows the captain bonus.
            UnitPlace unitPlace = i == 0 ? Instantiate(CaptainCellPrefab) as UnitPlace : Instantiate(EmptyCellPrefab) as UnitPlace;
            unitPlace.transform.parent = MainParentObj.gameObject.transform;
            unitPlace.transform.localScale = Vector3.one;
            unitPlace.transform.localPosition = new Vector3(FirstPlacePosition.x + progressStep * i, FirstPlacePosition.y, FirstPlacePosition.z);
            unitPlace.index = i;
            m_EmptyUnitCellsList.Add(unitPlace);
        }

        // Slots the mission has not opened are filled with closed cells up to five in total. They
        // are not added to m_EmptyUnitCellsList, so they never take part in filling or in the Play
        // check.
        for (int i = m_UnitTypeAvailableCount; i < m_MaxUnitCount; ++i)
        {
            UnitPlace unitPlace = Instantiate(ClosedCellPrefab) as UnitPlace;
            unitPlace.transform.parent = MainParentObj.gameObject.transform;
            unitPlace.transform.localScale = Vector3.one;
            unitPlace.transform.localPosition = new Vector3(FirstPlacePosition.x + progressStep * i, FirstPlacePosition.y, FirstPlacePosition.z);
            // Index i here is 0..4, matching the five entries of m_CellAreOpenedOnMissionsData.
            unitPlace.OpenMission.text = LocalizationManager.GetText("CloseUnitOpenAt") + " " + m_CellAreOpenedOnMissionsData[i];
            unitPlace.IsClosed = true;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Выставляет лейблы с числом доступных юнитов, отключает
    /// недоступных юнитов и запускает нужную обучалку
    /// </summary>
    public void SetUnitsState()
    {
        //////  Лейб с указанием доступных юнитов
        for (int i = 0; i < EachUnitTypeAvailableCount.Length; ++i)
        {
            // Label i does not show type i. It shows the stock of the type that ConvertUnitType
            // maps i to.
            var typeIndex = (int)ChooseUnitsModelsManager.Instance.ConvertUnitType(i);
            UnitsCountLabels[i].text = EachUnitTypeAvailableCount[typeIndex].ToString();
            // The zero check compares the label text, so it depends on the count having just been
            // written as a string.
            if (UnitsCountLabels[i].text == "0")
            {
                UnitsCountLabels[i].gameObject.SetActive(false);
                ChooseUnitsModelsManager.Instance.UnitObjCollidersList[i].gameObject.SetActive(false);
                Blinking blink = ChooseUnitsModelsManager.Instance.UnitObjList[i].gameObject.transform.GetComponentInChildren<Blinking>();
                if (blink != null)
                {
                    // A unit out of stock loses its Blinking component and is shown in grayscale.
                    // Its collider is also hidden so it cannot be picked.
                    blink.renderer.material.shader = Shader.Find("Effect/Grayscale");
                    Destroy(blink);
                }
            }
        }

        // The label colour is read only after the counts are set. RemoveUnitFromBar and
        // SetUnitLabelColor use it to restore the normal colour.
        m_LabelColor = UnitsCountLabels[0].color;

        // tutorial
        if (Tutorial.Instance.isTutorialSelectUnitsPassed == false)
        {
            Tutorial.Instance.StartTutorialSelectUnits();
        }
        else if (Tutorial.Instance.isTutorialUpgradeUnitsPassed == false && MissionsInfo.CurMissionIndex > 0)
        {
            Tutorial.Instance.StartTutorialUpgradeUnits();
        }
        else if (MissionsInfo.CurMissionIndex < m_CellAreOpenedOnMissionsData[4])
        {
            UnitClassType unitClasType = (UnitClassType)MissionsInfo.CurMissionIndex;
            if (!Tutorial.Instance.IsTutorialShowUnitInfo(unitClasType))
            {
                Tutorial.Instance.ShowTutorialNewUnitInfo(unitClasType);
            }
        }
    }

    /// <summary>
    /// Получить цену улучшения юнита
    /// </summary>
    /// <param name="unit">Юнит для улучшения</param>
    /// <returns></returns>
    public int GetUpgradeCost(Unit unit)
    {
        if (unit == null || unit.nextUpgradeUnit == null)
        {
            return 0;
        }

        return unit.nextUpgradeCost;
    }

    /// <summary>
    /// Можно ли улучшить юнита
    /// </summary>
    /// <param name="unit">Юнит для улучшения</param>
    /// <returns></returns>
    public bool CanUpgradeUnit(Unit unit)
    {
        var price = GetUpgradeCost(unit);
        // A cost of 0 means there is nothing to upgrade (null unit or no next upgrade). Such a
        // unit can never be upgraded, even with no money.
        if (price == 0)
        {
            return false;
        }
        return price <= GameSettings.Instance.Money;
    }

    /// <summary>
    /// Установить состояние кнопки - активная - не активная
    /// </summary>
    /// <param name="state">Активность</param>
    public void SetButtonUpgradeState(bool state)
    {
        ButtonUpgrade.gameObject.SetActive(state);
        ButtonUpgradeNotActive.gameObject.SetActive(!state);
    }

    /// <summary>
    /// Установить состояние кнопки - активная - не активная
    /// </summary>
    /// <param name="state">Активность</param>
    public void SetButtonPlayState(bool state)
    {
        ButtonPlay.gameObject.SetActive(state);
        ButtonPlayNotActive.gameObject.SetActive(!state);
    }

    /// <summary>
    /// Добавить юнита в слот
    /// </summary>
    /// <param name="unit">Добавляемый юнит</param>
    public void AddUnitToBar(Unit unit)
    {
        // Adding does nothing when the selected type is out of stock or every open slot is filled.
        if (!CanAddUnitToBar())
        {
            return;
        }

        for (int i = 0; i < m_EmptyUnitCellsList.Count; ++i)
        {
            if (m_EmptyUnitCellsList[i].Unit == null)
            {
                // The slot takes SelectedUnit, but the stock and labels change by unit.unitType.
                // Both must be the same type for the counts to match what is in the bar.
                m_EmptyUnitCellsList[i].UnitIcon.mainTexture = PrefabsLibrary.Instance.GetUnitBG(ChooseUnitsModelsManager.Instance.SelectedUnit.unitType);
                m_EmptyUnitCellsList[i].UnitIcon.enabled = true;
                m_EmptyUnitCellsList[i].Unit = ChooseUnitsModelsManager.Instance.SelectedUnit;
                m_EmptyUnitCellsList[i].UpdateLevel();
                // Play becomes active only once every open slot holds a unit.
                SetButtonPlayState(!IsFreeSlots());
                var typeIndex = ChooseUnitsModelsManager.Instance.ConvertUnitType(unit.unitType);

                // Stock is indexed by unitType directly, but labels by the converted index. For
                // example, one left of a type becomes 0 and its label turns red.
                m_EachUnitTypeAvailableCount[(int)unit.unitType]--;
                UnitsCountLabels[(int)typeIndex].text = m_EachUnitTypeAvailableCount[(int)unit.unitType].ToString();
                if (m_EachUnitTypeAvailableCount[(int)unit.unitType] == 0)
                {
                    UnitsCountLabels[(int)typeIndex].color = Color.red;
                }
                SelectUnitCell(i);
                AddRemoveUnitSound.Play();
                if (OnAddUnitToCell != null)
                {
                    // Subscribers such as the tutorial are notified only after the slot, counts
                    // and selection are updated.
                    OnAddUnitToCell(this);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Убрать юнита из слота
    /// </summary>
    /// <param name="barIndex"></param>
    public void RemoveUnitFromBar(int barIndex)
    {
        // The slot must hold a unit. Its type is read before the slot is cleared below.
        var typeIndex = ChooseUnitsModelsManager.Instance.ConvertUnitType(m_EmptyUnitCellsList[barIndex].Unit.unitType);

        m_EachUnitTypeAvailableCount[(int)m_EmptyUnitCellsList[barIndex].Unit.unitType]++;
        UnitsCountLabels[(int)typeIndex].text = m_EachUnitTypeAvailableCount[(int)m_EmptyUnitCellsList[barIndex].Unit.unitType].ToString();
        // The normal colour comes back once stock is above zero. SetUnitLabelColor then overrides
        // it with the selected colour.
        if (m_EachUnitTypeAvailableCount[(int)m_EmptyUnitCellsList[barIndex].Unit.unitType] > 0)
        {
            UnitsCountLabels[(int)typeIndex].color = m_LabelColor;
        }

        m_EmptyUnitCellsList[barIndex].Unit = null;
        m_EmptyUnitCellsList[barIndex].UnitIcon.enabled = false;
        UnselectCells();
        m_EmptyUnitCellsList[barIndex].LevelLabel.text = string.Empty;
        SetButtonPlayState(!IsFreeSlots());
        SetUnitLabelColor(true, (int)typeIndex);
        AddRemoveUnitSound.Play();
        // Removing any unit hides the captain bonus, even if the removed unit was not in slot 0.
        ShowCaptanBonus(false);
    }

    /// <summary>
    /// Участие юнита в бонусе бота
    /// </summary>
    /// <param name="state"></param>
    public void ShowCaptanBonus(bool state)
    {
        CapStarObj.gameObject.SetActive(state);
        if (!state)
        {
            if (m_CapBonusIsShowed)
            {
                // Bonus texts are cleared only if they were shown, which avoids touching the info
                // lines on every call.
                foreach (var info in ChooseUnitsModelsManager.Instance.UnitInfoLines)
                {
                    info.InfoBonus.text = string.Empty;
                }
                m_CapBonusIsShowed = false;
            }
        }
        else
        {
            var bonuses = PrefabsLibrary.Instance.GetCaptanBonuses(ChooseUnitsModelsManager.Instance.SelectedUnit.unitType);
            for (int i = 0; i < bonuses.Length; ++i)
            {
                // Only positive bonuses are written. Lines for zero or negative bonuses keep
                // whatever text they already had.
                if (bonuses[i] > 0)
                {
                    ChooseUnitsModelsManager.Instance.UnitInfoLines[i].InfoBonus.text = "+" + bonuses[i].ToString();
                }
            }
            m_CapBonusIsShowed = true;
        }
    }

    /// <summary>
    /// Есть ли свободные слоты
    /// </summary>
    /// <returns></returns>
    public bool IsFreeSlots()
    {
        int usedCells = 0;
        for (int i = 0; i < m_EmptyUnitCellsList.Count; ++i)
        {
            if (m_EmptyUnitCellsList[i].Unit != null)
            {
                usedCells++;
            }
        }
        // With no open slots the count is 0 < 0, which is false, so the bar counts as full.
        return usedCells < m_EmptyUnitCellsList.Count;
    }
    /// <summary>
    /// Можно ли вставить юнита в слот
    /// </summary>
    private bool CanAddUnitToBar()
    {
        if (m_EachUnitTypeAvailableCount[(int)ChooseUnitsModelsManager.Instance.SelectedUnit.unitType] == 0)
        {
            return false;
        }

        if (!IsFreeSlots())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Был ли выбран юнит
    /// </summary>
    /// <param name="isSelected">Выбран ли он</param>
    /// <param name="index">Индекс юнита</param>
    public void SetUnitLabelColor(bool isSelected, int index)
    {
        UnitsCountLabels[index].color = isSelected ? m_SelectedColor : m_LabelColor;
        // A label reading "0" is always red, whatever the selection state.
        if (UnitsCountLabels[index].text == "0")
        {
            UnitsCountLabels[index].color = Color.red;
        }
    }

    /// <summary>
    /// Выбор юнита
    /// </summary>
    /// <param name="barIndex">Индекс юнита</param>
    public void SelectUnitCell(int barIndex)
    {
        //выделение юнита рамкой
        UnitCellSelectionObj.transform.localPosition = new Vector3(
                   m_EmptyUnitCellsList[barIndex].transform.localPosition.x,
                   m_EmptyUnitCellsList[barIndex].transform.localPosition.y,
                   UnitCellSelectionObj.transform.localPosition.z);
        if (!UnitCellSelectionObj.activeSelf)
        {
            UnitCellSelectionObj.SetActive(true);
        }

        // Selecting slot 0 shows the captain bonus, and any other slot hides it.
        ShowCaptanBonus(barIndex == 0);
    }

    /// <summary>
    /// выбор юнита
    /// </summary>
    /// <param name="unit">выбранный юнит</param>
    /// <param name="barIndex">Индекс юнита</param>
    public void UnitCellClickHanlder(Unit unit, int barIndex)
    {
        // The unit is selected first so that ShowCaptanBonus reads the bonuses of the clicked
        // unit.
        ChooseUnitsModelsManager.Instance.SelectUnit(unit);
        SelectUnitCell(barIndex);
    }
    /// <summary>
    /// Выбрать юнита в баре по клику на его 3Д модель
    /// </summary>
    /// <param name="unit"></param>
    public void SelectUnitInBarClickOnModel(Unit unit)
    {
        bool isFound = false;
        for (int i = 0; i < m_EmptyUnitCellsList.Count; ++i)
        {
            //если юнит в баре данного типа
            if (m_EmptyUnitCellsList[i].Unit != null && m_EmptyUnitCellsList[i].Unit.unitType == unit.unitType)
            {
                SelectUnitCell(i);
                isFound = true;
                break;
            }
        }
        // A model with no matching unit in the bar clears the selection frame.
        if (!isFound)
        {
            UnselectCells();
        }
    }
    /// <summary>
    /// Отмета юнитов
    /// </summary>
    private void UnselectCells()
    {
        if (UnitCellSelectionObj.activeSelf)
        {
            UnitCellSelectionObj.SetActive(false);
        }
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Улучшить юнита
    /// </summary>
    private void ButtonUpgradeHanlder()
    {
        // Money is taken before UpgradeUnit, while SelectedUnit still holds the cost of the level
        // being bought.
        GameSettings.Instance.RemoveMoney(ChooseUnitsModelsManager.Instance.SelectedUnit.nextUpgradeCost);
        TotalMoneyLabel.text = GameSettings.Instance.Money.ToString();
        ChooseUnitsModelsManager.Instance.UpgradeUnit();
        for (int i = 0; i < m_EmptyUnitCellsList.Count; ++i)
        {
            // Every slot holding this type gets the upgraded unit, so all copies in the bar share
            // its new level.
            if (m_EmptyUnitCellsList[i].Unit != null && m_EmptyUnitCellsList[i].Unit.unitType == ChooseUnitsModelsManager.Instance.SelectedUnit.unitType)
            {
                m_EmptyUnitCellsList[i].Unit = ChooseUnitsModelsManager.Instance.SelectedUnit;
                m_EmptyUnitCellsList[i].UnitIcon.mainTexture = PrefabsLibrary.Instance.GetUnitBG(ChooseUnitsModelsManager.Instance.SelectedUnit.unitType);
                m_EmptyUnitCellsList[i].UpdateLevel();
            }			
        }

        if (Achivement.Instance != null)
        {
            Achivement.Instance.firstUpgradeUnit = 1;

            // allUpgradeUnit is set only while the first all-units achievement is not yet open.
            if (!Achivement.Instance.allUnitsUpgrade[0].openAchiv)
            {
                Achivement.Instance.allUpgradeUnit = 1;
            }
        }
    }

    /// <summary>
    /// Начать игру
    /// </summary>
    private void ButtonPlayHanlder()
    {
        // Play is active only with every open slot filled, so each slot here is expected to hold a
        // unit.
        SceneManager.selfUnitsType = new UnitClassType[m_EmptyUnitCellsList.Count];

        for (int i = 0; i < m_EmptyUnitCellsList.Count; ++i)
        {
            SceneManager.selfUnitsType[i] = m_EmptyUnitCellsList[i].Unit.unitType;
        }
        // Both scene singletons are cleared before the mission scene loads. Nothing should be left
        // pointing at this screen's destroyed objects.
        Instance = null;
        ChooseUnitsModelsManager.Instance = null;
        GameSettings.Instance.ChooseUnitsBackSelect = false;
        GameSettings.Instance.StartSceneFirstMissionSelect = false;

        if(AchivementManager.Instance != null)
        {
            Destroy(AchivementManager.Instance.gameObject);
        }

        if (LevelLoader.Instance != null)
        {
            // Music is stopped only when loading goes through LevelLoader. The direct load path
            // leaves it alone.
            LevelLoader.Instance.LoadLevel(Camera.main, MissionsInfo.CurMission.sceneName);
            if (Music.Instance != null)
            {
				Music.Instance.Stop();
			}
        }
        else
        {
            Application.LoadLevel(MissionsInfo.CurMission.sceneName);
        }
    }
    #endregion

    public override void CloseWndHandler()
    {
        // m_TouchC lets Back fire only once, so repeated taps do not start a second scene load.
        if(m_TouchC == 0){
            ++m_TouchC;
            // This flag tells the mission selection screen that it was reached by going back from
            // here.
            GameSettings.Instance.ChooseUnitsBackSelect = true;
            GameSettings.Instance.StartSceneFirstMissionSelect = false;
            Application.LoadLevel("SelectMission");
        }
    }
}
