/*
 * Default bodies: most do nothing or finish at once, Move only records the path and its callback,
 * and EndUnitMove drops that path before calling OnMoveEnd.
 */
using UnityEngine;
using System.Collections;

namespace melritec.unity
{
    // The other part of BaseUnit: the virtual steps of a unit's tasks. Unit overrides each of
    // them; the base keeps the plainest working form.
    public partial class BaseUnit
    {
        // Length of originalParams, bonusParams, percentBonuses and pickedBonus.
        public const int UnitParamCount = 6;

        protected virtual void InitHealthBar()
        {
        }

        protected virtual void updateMoving()
        {
        }

        protected virtual IEnumerator getShooting()
        {
            yield break;
        }

        protected virtual IEnumerator WaitFlyTime(int d)
        {
            // The damage d lands only after flyTime seconds, and updateHealth runs after the
            // subtraction so that it sees the new value.
            yield return new WaitForSeconds(flyTime);
            curHealth -= d;
            updateHealth();
        }

        public virtual void OnDeath()
        {
        }

        public virtual void ShowPossibleDmg()
        {
        }

        public virtual void ClearPossibleDmg()
        {
        }

        public virtual float GetDelayAnimation()
        {
            return 0;
        }

        protected virtual void OnShootEnd()
        {
        }

        public virtual void ShowPopUpText(string text, Color color)
        {
        }

        public virtual void Move(Vector3[] path, EndOfTaskDelegate moveEnd)
        {
            movePath = path;
            // path must not be null; the step index starts at the second-to-last entry, so a
            // one-point path gives -1.
            movePathStep = path.Length - 2;
            mthMoveEnd = moveEnd;
        }

        public void Move(Vector3[] path)
        {
            Move(path, null);
        }

        public void Shoot(BaseObject target)
        {
            Shoot(target, null);
        }

        protected virtual void EndUnitMove()
        {
            // Clearing first lets an OnMoveEnd override start a new Move without its path being
            // wiped.
            movePath = null;
            OnMoveEnd();
        }

        protected virtual void OnMoveEnd()
        {
        }
    }
}
