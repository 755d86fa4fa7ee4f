using UnityEngine;

namespace melritec.unity.cosmo
{
    // Battle input: taps (BaseInputManager), the menu buttons that UIMenuButtons hands over, the
    // unit info window, pause and the undo of the last move.
    public class InputManager : BaseInputManager
    {
        public static InputManager Instance;
        public static Unit unitCaptan;

        public UIButtonClick bEnd;
        public UIButtonClick bPause;
        public UIButtonClick Undo;
        public UIButtonClick Maximize;
        // The GUI camera's object; windows are put under it.
        public GameObject camera_;

        // The unit that moved last and the cell it came from, while that move can be undone; the
        // Undo button's action comes with issue 4.
        private Unit m_UndoUnit;
        private Point m_UndoCell = Point.Unspecified;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        // Called before a unit moves.
        public void ForUndo(Unit unit)
        {
            m_UndoUnit = unit;
            m_UndoCell = unit.MapPosition;
        }

        // Anything that cannot be taken back (a shot, a bonus, an active tile) ends the undo.
        public void BreakUndo()
        {
            m_UndoUnit = null;
            m_UndoCell = Point.Unspecified;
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
