/*
 * At startup, sets the UI root's height limits from the screen: a maximum height of 800 for wide
 * screens of moderate aspect, and a manual height of 690 plus a moved camera below 1024 pixels
 * wide.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class Size : MonoBehaviour
    {
        public UIRoot2 panel;
        public GameObject cameraM = null;

        void Start()
        {
            if (panel != null)
            {
                UIRoot2 uiRoot = panel.GetComponent<UIRoot2>();

                // Together, these two checks cap screens at least 1920 wide with aspect up to 1.6:
                // 1920x1200 (1.6) gets 800, while 1920x1080 (about 1.78) is left unchanged.
                if ((float)Screen.width / (float)Screen.height <= 1.35f &&
                    Screen.width > 1920){

                    uiRoot.maximumHeight = 800;
                }
                if ((float)Screen.width / (float)Screen.height <= 1.6f &&
                   Screen.width >= 1920 && Screen.width > 1080){

                    uiRoot.maximumHeight = 800;
                }

                if (Screen.width < 1024)
                {
                    uiRoot.manualHeight = 690;
                    if (cameraM != null)
                    {
                        cameraM.transform.localPosition = new Vector3(-41031, -6427, -59440);
                    }
                }
            }
        }
    }
}
