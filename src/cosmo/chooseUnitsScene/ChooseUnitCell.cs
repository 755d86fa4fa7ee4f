/*
 * Handles clicks on a unit icon in the bar: a single click passes the unit and slot to
 * ChooseUnitsManager, while a second click within 0.2 seconds removes the unit from that slot.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity.cosmo.chooseUnitsScene
{
	public class ChooseUnitCell : MonoBehaviour
	{
		public Unit Unit;
		public int barIndex;
		
		bool m_DoubleClick = false;
		float m_DoubleClickTime = 0.2f;
		
		void Start()
		{
			GetComponent<UIButtonClick>().AddCallback(OnClick);
			Unit = ChooseUnitsModelsManager.Instance.SelectedUnit;
			Destroy(GetComponent<UIButtonClick>());
		}				
		
		void OnClick()
		{
			if(!m_DoubleClick)
			{
				ChooseUnitsManager.Instance.UnitCellClickHanlder(Unit, barIndex);		
			}
			else
			{
				ChooseUnitsManager.Instance.RemoveUnitFromBar(barIndex);
				m_DoubleClick = false;
			}
			
			StartCoroutine(secondClick());
		}
		
		/// <summary>
		/// Each click reopens the 0.2-second double-click window.
		/// </summary>
		IEnumerator secondClick()
		{
			m_DoubleClick = true;
			yield return new WaitForSeconds(m_DoubleClickTime);
			m_DoubleClick = false;
		}
	}
}
