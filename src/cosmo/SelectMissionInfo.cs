/*
 * Info panel window: a user close also raises the map's unselect event, while CloseHandler closes
 * it without raising the event.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{

    public class SelectMissionInfo : BaseWindow
    {

        public override void CloseWndHandler()
        {
            SelectMission.Instance.RiseUnselectMission();

            base.CloseWndHandler();
        }

        public void CloseHandler()
        {
            base.CloseWndHandler();
        }
    }
}
