using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
    // Battle input: taps on the map (BaseInputManager) select, move and shoot; the menu buttons
    // that UIMenuButtons hands over end the turn, pause, undo the last move and collapse the HUD;
    // the unit info window.
    public class InputManager : BaseInputManager
    {
        public static InputManager Instance;
        public static Unit unitCaptan;

        // The GUI camera's object; windows are put under it.
        public GameObject camera_;

        private UIButtonClick m_End;
        private UIButtonClick m_Pause;
        private UIButtonClick m_Undo;
        private UIButtonClick m_Maximize;

        // The unit that moved last, the cell it came from and the move it had, while that move
        // can be undone.
        private Unit m_UndoUnit;
        private Point m_UndoCell = Point.Unspecified;
        private int m_UndoMoveRadius;

        // Markers of the selected unit's reachable cells and of the targets in its range.
        private List<GameObject> m_Markers = new List<GameObject>();

        public UIButtonClick bEnd
        {
            get { return m_End; }
            set { m_End = value; value.AddCallback(OnEndTurnClick); }
        }

        public UIButtonClick bPause
        {
            get { return m_Pause; }
            set { m_Pause = value; value.AddCallback(OnPauseClick); }
        }

        public UIButtonClick Undo
        {
            get { return m_Undo; }
            set { m_Undo = value; value.AddCallback(OnUndoClick); }
        }

        public UIButtonClick Maximize
        {
            get { return m_Maximize; }
            set { m_Maximize = value; value.AddCallback(OnMaximizeClick); }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        // A tap that a GUI element took is not a tap on the map.
        private void LateUpdate()
        {
            if (curState == CurrentInputState.WaitForInput)
                UIButtonClick.GUIClicked = false;
        }

        private bool PlayerMayAct
        {
            get
            {
                return EnableMovingInput && !BaseUnit.block && SceneManager.Instance != null
                    && SceneManager.Instance.CurFactionTurn == Faction.Self;
            }
        }

        protected override void OnTap(BaseObject obj, Point cell)
        {
            if (UIButtonClick.GUIClicked || !PlayerMayAct)
                return;
            Unit selected = selectedUnit as Unit;
            Unit unit = obj as Unit;
            if (unit != null && !unit.IsEnemy)
            {
                if (!unit.IsDead && !unit.LockUnit)
                    SelectUnit(unit, true);
                return;
            }
            if (selected == null || selected.IsMoving || selected.IsShooting)
                return;
            if (obj != null && obj.IsEnemy)
            {
                if (!obj.IsDead && CanShoot(selected, obj))
                {
                    HideMarkers();
                    selected.Shoot(obj, OnShootEnd, false);
                }
                return;
            }
            if (cell == Point.Unspecified)
            {
                SelectUnit(null, false);
                return;
            }
            if (obj == null && CanReach(selected, cell))
            {
                HideMarkers();
                selected.ClearPossibleDmg();
                selected.Move(MapManager.Instance.GetPathPosition(selected.MapPosition, cell, selected.MoveType), OnMoveEnd);
            }
        }

        // In range and in sight of any cell that the target stands on, with ammo and a shot left.
        public static bool CanShoot(Unit unit, BaseObject target)
        {
            if (unit.CurAmmo <= 0 || unit.CurShootRadius <= 0 || unit.damage <= 0)
                return false;
            BaseBuilding building = target as BaseBuilding;
            Point[] cells = building != null ? building.MapPoints : new Point[] { target.MapPosition };
            foreach (Point pt in cells)
            {
                if (pt != Point.Unspecified && MapManager.Instance.CellsDistance(unit.MapPosition, pt) <= unit.CurShootRadius
                    && MapManager.Instance.CheckLOS(unit.MapPosition, pt, unit.ShootType))
                    return true;
            }
            return false;
        }

        public static bool CanReach(Unit unit, Point cell)
        {
            foreach (Point pt in MapManager.Instance.GetCellNeighborsIndexesReachable(unit.MapPosition, unit.CurMoveRadius, unit.MoveType))
            {
                if (pt == cell)
                    return true;
            }
            return false;
        }

        private void OnShootEnd(BaseUnit unit, TaskType tt)
        {
            RefreshSelection();
        }

        private void OnMoveEnd(BaseUnit unit, TaskType tt)
        {
            // Unit.Move turned the input off for the way.
            EnableMovingInput = true;
            RefreshSelection();
        }

        // The selected unit's markers and damage preview, again; not through the HUD, where a
        // second select of the same unit opens its info window.
        private void RefreshSelection()
        {
            Unit selected = selectedUnit as Unit;
            if (selected != null && !selected.IsDead && SceneManager.Instance.CurFactionTurn == Faction.Self)
            {
                HideMarkers();
                selected.ShowPossibleDmg();
                ShowMarkers(selected);
            }
        }

        public override void SelectUnit(BaseObject unit, bool state = false)
        {
            Unit prev = selectedUnit as Unit;
            HideMarkers();
            if (prev != null)
                prev.ClearPossibleDmg();
            base.SelectUnit(unit, state);
            Unit cur = selectedUnit as Unit;
            if (UIController.Instance == null)
                return;
            if (cur == null)
            {
                UIController.Instance.UnSelectUnit();
                return;
            }
            // The HUD moves its circle to the unit, or opens the info window when the unit was
            // already selected; not while a window is open.
            if (WindowsManager.Instance == null || WindowsManager.Instance.ActiveWindows.Count == 0)
                UIController.Instance.SelectUnit(cur);
            cur.ShowPossibleDmg();
            ShowMarkers(cur);
        }

        private void ShowMarkers(Unit unit)
        {
            if (unit.IsMoving || unit.IsShooting || PrefabsLibrary.Instance == null)
                return;
            if (PrefabsLibrary.Instance.fxDestination != null)
            {
                foreach (Point pt in MapManager.Instance.GetCellNeighborsIndexesReachable(unit.MapPosition, unit.CurMoveRadius, unit.MoveType))
                    AddMarker(PrefabsLibrary.Instance.fxDestination, MapManager.Instance.GetPositionByCellIndex(pt));
            }
            if (PrefabsLibrary.Instance.fxEnemyDestination != null)
            {
                foreach (Unit enemy in SceneManager.Instance.factions[(int)Faction.AI].Units)
                {
                    if (!enemy.IsDead && CanShoot(unit, enemy))
                        AddMarker(PrefabsLibrary.Instance.fxEnemyDestination, enemy.transform.position);
                }
                foreach (BaseBuilding building in SceneManager.Instance.factions[(int)Faction.AI].Buildings)
                {
                    if (!building.IsDead && CanShoot(unit, building))
                        AddMarker(PrefabsLibrary.Instance.fxEnemyDestination, building.transform.position);
                }
            }
        }

        private void AddMarker(GameObject prefab, Vector3 pos)
        {
            m_Markers.Add(Instantiate(prefab, pos, Quaternion.identity) as GameObject);
        }

        private void HideMarkers()
        {
            foreach (GameObject marker in m_Markers)
                Destroy(marker);
            m_Markers.Clear();
        }

        // Called before a unit moves.
        public void ForUndo(Unit unit)
        {
            // Unit.Move calls this for the AI's moves too; only the player's are taken back.
            if (unit.IsEnemy)
                return;
            m_UndoUnit = unit;
            m_UndoCell = unit.MapPosition;
            m_UndoMoveRadius = unit.CurMoveRadius;
        }

        // Anything that cannot be taken back (a shot, a bonus, an active tile) ends the undo.
        public void BreakUndo()
        {
            m_UndoUnit = null;
            m_UndoCell = Point.Unspecified;
        }

        // Puts the unit that moved last back on its cell, with the move it had.
        private void OnUndoClick()
        {
            Unit unit = m_UndoUnit;
            if (unit == null || unit.IsDead || unit.IsMoving || !PlayerMayAct)
                return;
            Point cell = m_UndoCell;
            BreakUndo();
            MapManager.Instance.MoveObject(unit, cell);
            unit.transform.position = MapManager.Instance.GetPositionByCellIndex(unit.MapPosition, unit.MoveType == UnitMoveType.Fly);
            unit.CurMoveRadius = m_UndoMoveRadius;
            unit.UpdateHealthBarPos();
            if (selectedUnit == unit)
                RefreshSelection();
            else
                SelectUnit(unit, true);
        }

        private void OnEndTurnClick()
        {
            if (!PlayerMayAct)
                return;
            BreakUndo();
            EnableMovingInput = false;
            // The next turn starts with this unit selected again, if it lives through the AI's turn.
            SceneManager.Instance.PrevUnit = selectedUnit as Unit;
            SceneManager.Instance.EndCurrentFactTurn();
        }

        private void OnMaximizeClick()
        {
            if (!EnableMovingInput)
                return;
            if (UIController.Instance.Maximized)
                UIController.Instance.Minimize();
            else
                UIController.Instance.Maximize();
        }

        public void ShowInfoScreen(Unit unit)
        {
            UnitsInfoScreen window = WindowsManager.Instance.ShowUnitInfoWindow(camera_) as UnitsInfoScreen;
            window.SetUnit(unit);
            window.GetAvaliableBonuses(unit);
        }

        public void OnPauseClick()
        {
            if (PauseScreen.Instance == null)
            {
                WindowsManager.Instance.ShowPauseWindow(camera_);
            }
        }
    }
}
