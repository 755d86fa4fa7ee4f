using UnityEngine;

namespace melritec.unity
{
    // The other part of BaseInputManager: a one-finger touch is a tap, or a drag of the camera
    // once it has moved farther than touchZoneLimit pixels.
    public partial class BaseInputManager
    {
        // mode: 1 press, 0 release, 2 move (also sent every frame while FirstClick).
        protected virtual void updateInputClick(int mode, Vector3 pos)
        {
            if (mode == 1)
            {
                curState = CurrentInputState.FirstClick;
                touchStartPos = pos;
                clickTime = Time.time;
                cameraManager.PrepareToScreenPointMove(pos);
            }
            else if (mode == 2)
            {
                if (EnableMovingInput && (pos - touchStartPos).magnitude > touchZoneLimit)
                    cameraManager.GoToScreenPoint(pos);
            }
            else if (curState == CurrentInputState.FirstClick)
            {
                curState = CurrentInputState.WaitForInput;
                if ((pos - touchStartPos).magnitude <= touchZoneLimit)
                {
                    lastMouseClickPoint = Point.Unspecified;
                    BaseObject obj = getMouseClickObject(pos);
                    OnTap(obj, lastMouseClickPoint);
                }
            }
        }

        // A tap on an object or a map cell; the cell is Point.Unspecified outside the map.
        protected virtual void OnTap(BaseObject obj, Point cell)
        {
            if (obj != null && !obj.IsEnemy)
                SelectUnit(obj, true);
            else
                SelectUnit(null, false);
        }

        public virtual void SelectUnit(BaseObject unit, bool state = false)
        {
            if (selectedUnit != null && selectedUnit != unit)
                selectedUnit.Select(false);
            selectedUnit = state ? unit : null;
            if (selectedUnit != null)
                selectedUnit.Select(true);
        }
    }
}
