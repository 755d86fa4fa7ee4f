/*
 * Keeps the most recently awakened bonus manager as a shared static instance, and picks random map
 * cells for bonuses, retrying until a cell has no obstacle and no misc occupant.
 */
using UnityEngine;

namespace melritec.unity
{
    public class BaseBonusManager:MonoBehaviour
    {
        public static BaseBonusManager BaseInstance = null;
        public static int BonusObjCount;
        protected virtual void Awake()
        {
            BaseInstance = this;
        }

        protected Point GeneratePosition()
        {
            Point pos;
            do
            {
                // Integer Random.Range excludes its upper bound, so coordinates run from 0 to
                // MapSize minus 1.
                pos = new Point(Random.Range(0, BaseMapManager.BaseInstance.MapSizeX), Random.Range(0, BaseMapManager.BaseInstance.MapSizeY));
            } while (BaseMapManager.BaseInstance.CheckObstacle(pos) || BaseMapManager.BaseInstance.GetMiscBusy(pos));
            return pos;
        }
    }
}
