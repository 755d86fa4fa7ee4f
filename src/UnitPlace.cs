/*
 * Shows one unit slot on a bar with its icons and level, and turns clicks into selection or
 * removal through the ChooseUnitsManager singleton. A click on a filled slot selects its unit,
 * while a second click within 0.2 s removes the unit at this slot's index.
 */
using System.Collections;
using System.Collections.Generic;
using melritec.unity.cosmo;
using UnityEngine;

public class UnitPlace : MonoBehaviour {

    public UISprite Icon;
    public UISprite PlusIcon;
    public UISprite CaptainStar;

    public UILabel LevelLabel;
    public UILabel OpenMission;

    public Unit Unit;

    public UITexture UnitIcon;

    public bool IsClosed;

    public int index = -1;

    private UIButtonClick m_Button;
    private bool m_DoubleClick;
    private float m_DoubleClickTime = 0.2f;

	// Use this for initialization
	void Start () {
        m_Button = GetComponent<UIButtonClick>();
        m_Button.AddCallback(ClickHandler);
	}

    public void UpdateLevel() {
        // Unit.level indexes the settings' level names, so it must lie within that array.
        LevelLabel.text = GameSettings.Instance.UnitLevelsArray[Unit.level];
    }

    void ClickHandler() {
        if (Unit == null) {
            return;
        }

        if (!m_DoubleClick) {
            ChooseUnitsManager.Instance.UnitCellClickHanlder(Unit, index);
        } else {
            ChooseUnitsManager.Instance.RemoveUnitFromBar(index);
            m_DoubleClick = false;
        }

        StartCoroutine(secondClick());
    }

    private IEnumerator secondClick() {
        m_DoubleClick = true;
        yield return new WaitForSeconds(m_DoubleClickTime);
        m_DoubleClick = false;
    }
}
