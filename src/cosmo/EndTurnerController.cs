/*
 * Shows a banner that names whose turn it is and the round, then fades it out and hides it. The
 * Instance getter lazily creates it, hidden, from a prefab as a child of
 * InputManager.Instance.camera_. ShowTurnInfo fills in and reveals the banner. While it shows,
 * Update counts time, fades text and background linearly once ShowTextTime has passed, and calls
 * Hide at TotalShowTime.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class EndTurnerController : MonoBehaviour
	{
		static EndTurnerController m_Instance = null;
		
		public static EndTurnerController Instance
		{
			get
			{
				if (m_Instance == null)
				{
					var newGO = NGUITools.AddChild(InputManager.Instance.camera_, PrefabsLibrary.Instance.endTurnPrefab);
					m_Instance = newGO.GetComponent<EndTurnerController>();
					m_Instance.ContentRoot.SetActive(false);
				}
				return m_Instance;
			}
		}
		public GameObject ContentRoot;
		public UILabel Text;
		public UISprite BG;

		public delegate void HideHandler();
		public event HideHandler OnEndTurnHide;

		public float TotalShowTime = 3f;
		public float ShowTextTime = 2f;
		
		float m_Time;
		bool m_isShowing;

		void Awake()
		{
			if (!m_isShowing)
			{
				Text.alpha = 0f;
				BG.alpha = 0f;
			}
		}

		void Update()
		{
			if (m_isShowing)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= ShowTextTime)
				{
					// Alpha falls from 1 at ShowTextTime to 0 at TotalShowTime; with the defaults
					// 2 and 3, alpha is 0.5 at 2.5 seconds.
					var alpha = Mathf.Lerp(1f, 0f, (m_Time - ShowTextTime) / (TotalShowTime - ShowTextTime));
					Text.alpha = alpha;
					BG.alpha = alpha;
				}
				if (m_Time >= TotalShowTime)
				{
					m_isShowing = false;
					m_Time = 0f;
					Hide();
				}
			}
		}

		public void ShowTurnInfo(Faction faction, int round)
		{
			ContentRoot.SetActive(true);
			Text.text = string.Format("{0}\n{1} {2}",
			                          (faction == Faction.Player) ?
			                          LocalizationManager.GetText("YourTurn") :
			                          LocalizationManager.GetText("EnemyTurn"),
			                          LocalizationManager.GetText("Round"),
			                          round);

			Text.alpha = 1;
			BG.alpha = 1;

			if (faction == Faction.Player) {
				Text.color = Color.green;
			} else {
				Text.color = Color.red;
			}

			// m_Time is not reset here, only in Hide and at the end of Update, so a call made
			// during a show keeps the running timer.
			m_isShowing = true;
		}

		/// <summary>
		/// Listeners get OnEndTurnHide each time the banner hides, including direct calls that skip
		/// the fade; a direct call also ends the show and its timer.
		/// </summary>
		public void Hide()
		{
			m_isShowing = false;
			m_Time = 0f;
			ContentRoot.SetActive(false);
			if (OnEndTurnHide != null)
				OnEndTurnHide();
		}
	}
}
