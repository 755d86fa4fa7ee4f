using System.Collections;
using UnityEngine;
using melritec.unity.cosmo.chooseUnitsScene;

namespace melritec.unity.cosmo.tutorial
{
    // The scripted tutorials of the mission map, the squad screen and the first battle, with
    // "passed" flags kept in PlayerPrefs. Made on first use and kept across scenes. Each
    // tutorial shows one or two hints through TutorialManager and waits for the player to do
    // what they show; none of them blocks the scene.
    public class Tutorial : MonoBehaviour
    {
        private const string BattleKey = "TutorialBattle";
        private const string SelectMissionKey = "TutorialSelectMission";
        private const string SelectUnitsKey = "TutorialSelectUnits";
        private const string UpgradeUnitsKey = "TutorialUpgradeUnits";
        private const string UnitInfoKey = "TutorialUnitInfo";

        private static Tutorial m_Instance;

        // Mission map: 0 nothing shown, 1 the arrow to a mission, 2 the arrow to Next.
        private int m_MissionStep;
        // The first-mission tutorial is passed by a tap on a mission; the second-mission one
        // only points the way to the upgrade tutorial and has no flag of its own.
        private bool m_MissionPasses;

        // Squad screen: 0 nothing shown, 1 add a unit, 2 tap Play.
        private int m_SquadStep;
        private UnitClassType m_InfoType;

        // Battle: 0 nothing shown, 1 move or shoot, 2 end the turn, 3 the turn is over.
        private int m_BattleStep;
        private int m_BattleActions;
        private SceneManager m_BattleScene;

        public static Tutorial Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject obj = new GameObject("Tutorial");
                    DontDestroyOnLoad(obj);
                    m_Instance = obj.AddComponent<Tutorial>();
                }
                return m_Instance;
            }
        }

        public bool isTutorialBattlePassed
        {
            get { return IsPassed(BattleKey); }
        }

        public bool isTutorialSelectMissionPassed
        {
            get { return IsPassed(SelectMissionKey); }
        }

        public bool isTutorialSelectUnitsPassed
        {
            get { return IsPassed(SelectUnitsKey); }
        }

        public bool isTutorialUpgradeUnitsPassed
        {
            get { return IsPassed(UpgradeUnitsKey); }
        }

        // Whether the info on a newly available unit class has been shown.
        public bool IsTutorialShowUnitInfo(UnitClassType type)
        {
            return IsPassed(UnitInfoKey + (int)type);
        }

        #region Mission map

        // A new game: an arrow to the first mission, then to Next; passed by the tap on the mission.
        public void StartTutorialSelectMission()
        {
            StartMissionHints(true);
        }

        // Back on the map after a win, with money for upgrades: the same hints for the next mission.
        public void StartSelectSecondMisssionTutorial()
        {
            if (MissionsInfo.LastWinMissionIndex >= 0)
            {
                StartMissionHints(false);
            }
        }

        private void StartMissionHints(bool passes)
        {
            SelectMission sm = SelectMission.Instance;
            if (sm == null)
            {
                return;
            }
            m_MissionPasses = passes;
            m_MissionStep = 1;
            foreach (UIButtonClick mission in sm.Mission)
            {
                mission.AddCallback(OnMissionTapped);
            }
            sm.OnUnselectMission += OnMissionUnselected;
            StartCoroutine(ShowMissionHints(sm));
        }

        IEnumerator ShowMissionHints(SelectMission sm)
        {
            // Coming back from the squad or result screen, the map opens the mission's panel 0.1 s later.
            yield return new WaitForSeconds(0.2f);
            if (sm == null || m_MissionStep == 0)
            {
                yield break;
            }
            if (sm.MissionInfoParent.gameObject.activeSelf)
            {
                ShowNextHint(sm);
            }
            else
            {
                ShowMissionHint(sm);
            }
        }

        private void ShowMissionHint(SelectMission sm)
        {
            int index = Mathf.Clamp(MissionsInfo.LastWinMissionIndex + 1, 0, sm.Mission.Count - 1);
            if (!sm.Mission[index].collider.enabled)
            {
                index = 0;
            }
            UIWidget mission = sm.Mission[index].GetComponent<UIWidget>();
            m_MissionStep = 1;
            TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Bottom, mission);
            ShowText(TutorialManager.Direction.Top, m_MissionPasses ? "TutorialSelectMission" : "TutorialSecondMission",
                     mission.transform.parent.gameObject, mission.transform.localPosition + new Vector3(0, 170, 0));
        }

        private void ShowNextHint(SelectMission sm)
        {
            m_MissionStep = 2;
            TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Left, sm.Next.GetComponent<UIWidget>());
            ShowText(TutorialManager.Direction.Top, "TutorialSelectMissionNext", sm.MissionInfoParent.gameObject, new Vector3(0, -60, 0));
        }

        // Runs after the map's own handler, which may open the mission's panel 0.1 s later.
        private void OnMissionTapped()
        {
            SelectMission sm = SelectMission.Instance;
            if (m_MissionStep == 0 || sm == null)
            {
                return;
            }
            if (m_MissionPasses)
            {
                SetPassed(SelectMissionKey);
            }
            StartCoroutine(ShowMissionHints(sm));
        }

        // A tap on the map closes the panel: Next is gone. The first-mission tutorial is over
        // then; the second-mission one points at the mission again.
        private void OnMissionUnselected()
        {
            SelectMission sm = SelectMission.Instance;
            if (m_MissionStep != 2 || sm == null)
            {
                return;
            }
            if (m_MissionPasses)
            {
                m_MissionStep = 0;
                HideHints();
            }
            else
            {
                ShowMissionHint(sm);
            }
        }

        #endregion

        #region Squad screen

        // The first squad: drag a unit into a slot (or double-tap it), then Play.
        public void StartTutorialSelectUnits()
        {
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            ChooseUnits old = cu == null ? FindObjectOfType<ChooseUnits>() : null;
            m_SquadStep = 1;
            if (cu != null)
            {
                cu.OnAddUnitToCell += OnUnitAdded;
                ChooseUnitsModelsManager.Instance.OnStartUnitDrag += OnUnitDragStart;
                ChooseUnitsModelsManager.Instance.OnEndUnitDrag += OnUnitDragEnd;
            }
            else if (old != null)
            {
                old.OnAddUnitToCell += OnUnitAdded;
            }
            else
            {
                return;
            }
            StartCoroutine(ShowSelectUnitsHint());
        }

        IEnumerator ShowSelectUnitsHint()
        {
            // The slots are made in the squad screen's Start, which may come after this call.
            yield return null;
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            ChooseUnits old = cu == null ? FindObjectOfType<ChooseUnits>() : null;
            if (m_SquadStep != 1 || (cu == null && old == null))
            {
                yield break;
            }
            if (cu != null)
            {
                ShowDragHint();
            }
            else
            {
                TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Left, old.addB.GetComponent<UIWidget>());
            }
            ShowText(TutorialManager.Direction.Top, "TutorialSelectUnits", SquadRoot(), new Vector3(-250, -60, 0));
        }

        // From the selected model (or the first one in stock) to the first free slot.
        private void ShowDragHint()
        {
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            ChooseUnitsModelsManager mm = ChooseUnitsModelsManager.Instance;
            if (cu == null || mm == null)
            {
                return;
            }
            UnitPlace slot = cu.EmptyUnitCellsList.Find(place => place.Unit == null);
            BoxCollider model = mm.SelectedUnit != null ? mm.UnitObjCollidersList[(int)mm.ConvertUnitType(mm.SelectedUnit.unitType)] : null;
            if (model == null || !model.gameObject.activeSelf)
            {
                model = mm.UnitObjCollidersList.Find(col => col.gameObject.activeSelf);
            }
            if (slot == null || model == null)
            {
                return;
            }
            TutorialManager.Instance.HideDragEffect();
            TutorialManager.Instance.ShowDragEffect(cu.gameObject, model.transform.position, slot.transform.position);
        }

        private void OnUnitDragStart(object sender)
        {
            TutorialManager.Instance.HideDragEffect();
        }

        // A drag that did not fill a slot: show the way again.
        private void OnUnitDragEnd(object sender)
        {
            if (m_SquadStep == 1)
            {
                ShowDragHint();
            }
        }

        private void OnUnitAdded(object sender)
        {
            if (m_SquadStep == 0)
            {
                return;
            }
            SetPassed(SelectUnitsKey);
            m_SquadStep = 2;
            TutorialManager.Instance.HideDragEffect();
            UIButtonClick play = SquadButton(true);
            if (play != null && play.gameObject.activeSelf)
            {
                TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Left, play.GetComponent<UIWidget>());
                ShowText(TutorialManager.Direction.Top, "TutorialSelectUnitsPlay", SquadRoot(), new Vector3(-250, -60, 0));
            }
            else
            {
                TutorialManager.Instance.HideArrow();
                ShowText(TutorialManager.Direction.Top, "TutorialSelectUnitsFill", SquadRoot(), new Vector3(-250, -60, 0));
            }
        }

        // From the second mission on: an arrow to Upgrade; passed by an upgrade.
        public void StartTutorialUpgradeUnits()
        {
            m_SquadStep = 0;
            UIButtonClick upgrade = SquadButton(false);
            if (upgrade == null)
            {
                return;
            }
            upgrade.AddCallback(OnUpgraded);
            StartCoroutine(ShowUpgradeHint(upgrade));
        }

        IEnumerator ShowUpgradeHint(UIButtonClick upgrade)
        {
            yield return null;
            if (upgrade == null || isTutorialUpgradeUnitsPassed)
            {
                yield break;
            }
            TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Left, upgrade.GetComponent<UIWidget>());
            ShowText(TutorialManager.Direction.Top, "TutorialUpgradeUnits", SquadRoot(), new Vector3(-250, -60, 0));
        }

        private void OnUpgraded()
        {
            if (!isTutorialUpgradeUnitsPassed)
            {
                SetPassed(UpgradeUnitsKey);
                HideHints();
            }
        }

        // The class that this mission brings in: selected, with its name and description in a
        // window; the models wait until the window is tapped.
        public void ShowTutorialNewUnitInfo(UnitClassType type)
        {
            if (type < UnitClassType.Airplane || type > UnitClassType.Support)
            {
                return;
            }
            m_InfoType = type;
            StartCoroutine(ShowUnitInfo(type));
        }

        IEnumerator ShowUnitInfo(UnitClassType type)
        {
            yield return null;
            GameObject root = SquadRoot();
            if (root == null)
            {
                yield break;
            }
            ChooseUnitsModelsManager mm = ChooseUnitsModelsManager.Instance;
            if (mm != null && ChooseUnitsManager.Instance != null)
            {
                foreach (Unit unit in mm.UnitObjList)
                {
                    if (unit != null && unit.unitType == type)
                    {
                        mm.SelectUnit(unit);
                    }
                }
                int index = (int)mm.ConvertUnitType(type);
                UILabel stock = ChooseUnitsManager.Instance.UnitsCountLabels[index];
                if (stock.gameObject.activeSelf)
                {
                    TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Bottom, stock);
                }
                mm.EnableSelectUnits = false;
            }
            string text = string.Format(LocalizationManager.GetText("TutorialNewUnit"),
                                        LocalizationManager.GetText(type + "Unit"), LocalizationManager.GetText(type.ToString()));
            TutorialManager.Instance.ShowTextWnd(TutorialManager.Direction.Top, text, root, OnUnitInfoClosed);
            TutorialManager.Instance.ShowenTextWindow.transform.localPosition = new Vector3(-250, -60, 0);
        }

        private void OnUnitInfoClosed()
        {
            SetPassed(UnitInfoKey + (int)m_InfoType);
            HideHints();
            if (ChooseUnitsModelsManager.Instance != null)
            {
                ChooseUnitsModelsManager.Instance.EnableSelectUnits = true;
            }
        }

        private GameObject SquadRoot()
        {
            if (ChooseUnitsManager.Instance != null)
            {
                return ChooseUnitsManager.Instance.gameObject;
            }
            ChooseUnits old = FindObjectOfType<ChooseUnits>();
            return old != null ? old.MainParentObj : null;
        }

        private UIButtonClick SquadButton(bool play)
        {
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            if (cu != null)
            {
                return play ? cu.ButtonPlay : cu.ButtonUpgrade;
            }
            ChooseUnits old = FindObjectOfType<ChooseUnits>();
            if (old != null)
            {
                return play ? old.ButtonPlay : old.ButtonUpgrade;
            }
            return null;
        }

        #endregion

        #region Battle

        // Called by the battle's start instead of its own first-round setup, and once more when
        // the first turn ends (the battle is still in round 1 then). The first call does that
        // setup and shows: move or shoot, then End turn. The battle counts as passed when the
        // next turn starts, after the battle has looked at the flag for the last time in round 1.
        public void StartBattleTutorial()
        {
            SceneManager scene = SceneManager.Instance;
            if (scene == null)
            {
                return;
            }
            if (m_BattleScene == scene)
            {
                m_BattleStep = 3;
                HideHints();
                TutorialManager.Instance.Hide3DArrow();
                return;
            }
            m_BattleScene = scene;
            m_BattleStep = 0;
            scene.OnStartNextRound += OnBattleNextRound;
            StartCoroutine(BattleTutorial(scene));
        }

        IEnumerator BattleTutorial(SceneManager scene)
        {
            // As the battle's own start: the squad lands first.
            InputManager.Instance.EnableMovingInput = false;
            yield return new WaitForSeconds(1.2f);
            if (scene == null)
            {
                yield break;
            }
            scene.SendMessage("InitUI");
            InputManager.Instance.EnableMovingInput = true;
            UIController.Instance.SelectFirstUnit();
            scene.StartCoroutine("showObjectiveText");
            Mission.Instance.FillArrays();
            Shadow.Instance.enabled = false;

            m_BattleActions = BattleActionsLeft(scene);
            m_BattleStep = 1;
            BaseObject enemy = NearestEnemy(scene);
            if (enemy != null)
            {
                TutorialManager.Instance.Show3DArrow(TutorialManager.Direction.Top, TutorialManager.ArrowType.Red, enemy.gameObject);
            }
            ShowText(TutorialManager.Direction.Top, "TutorialBattleMove", BattleGui(), new Vector3(0, 180, 0));
        }

        void Update()
        {
            // A move or a shot of the squad: on to End turn.
            if (m_BattleStep == 1 && m_BattleScene != null && BattleActionsLeft(m_BattleScene) < m_BattleActions)
            {
                m_BattleStep = 2;
                TutorialManager.Instance.Hide3DArrow();
                TutorialManager.Instance.ShowArrowToObject(TutorialManager.Direction.Left,
                                                           UIMenuButtons.Instance.EndTurnButton.GetComponent<UIWidget>());
                ShowText(TutorialManager.Direction.Top, "TutorialBattleEndTurn", BattleGui(), new Vector3(0, 180, 0));
            }
        }

        private void OnBattleNextRound(Faction faction)
        {
            if (m_BattleScene != null)
            {
                m_BattleScene.OnStartNextRound -= OnBattleNextRound;
            }
            m_BattleStep = 0;
            HideHints();
            TutorialManager.Instance.Hide3DArrow();
            SetPassed(BattleKey);
        }

        private static int BattleActionsLeft(SceneManager scene)
        {
            int left = 0;
            foreach (Unit unit in scene.factions[(int)Faction.Self].Units)
            {
                left += unit.CurMoveRadius + unit.CurAmmo;
            }
            return left;
        }

        private static BaseObject NearestEnemy(SceneManager scene)
        {
            Unit first = null;
            foreach (Unit unit in scene.factions[(int)Faction.Self].Units)
            {
                if (!unit.IsDead)
                {
                    first = unit;
                    break;
                }
            }
            BaseObject nearest = null;
            int best = int.MaxValue;
            foreach (Unit enemy in scene.factions[(int)Faction.AI].Units)
            {
                int distance = first == null ? 0 : MapManager.Instance.CellsDistance(first.MapPosition, enemy.MapPosition);
                if (!enemy.IsDead && enemy.damage > 0 && distance < best)
                {
                    best = distance;
                    nearest = enemy;
                }
            }
            return nearest;
        }

        private static GameObject BattleGui()
        {
            return UIMenuButtons.Instance.EndTurnButton.transform.parent.gameObject;
        }

        #endregion

        // A text window from the localization, at a place under parent.
        private static void ShowText(TutorialManager.Direction direction, string key, GameObject parent, Vector3 localPosition)
        {
            if (parent == null)
            {
                return;
            }
            TutorialManager.Instance.ShowTextWnd(direction, LocalizationManager.GetText(key), parent);
            TutorialManager.Instance.ShowenTextWindow.transform.localPosition = localPosition;
        }

        private static void HideHints()
        {
            TutorialManager.Instance.HideArrow();
            TutorialManager.Instance.HideTextWnd();
            TutorialManager.Instance.HideDragEffect();
        }

        private static bool IsPassed(string key)
        {
            return PlayerPrefs.GetInt(key) == 1;
        }

        private static void SetPassed(string key)
        {
            PlayerPrefs.SetInt(key, 1);
        }
    }
}
