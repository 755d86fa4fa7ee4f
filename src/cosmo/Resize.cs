/*
 * Letterboxes or pillarboxes a camera once at start so its viewport keeps the targetaspect ratio,
 * 4:3 by default, inside any window shape.
 */
using UnityEngine;
using melritec.unity.cosmo;

namespace melritec.unity.cosmo
{
    public class Resize : MonoBehaviour
    {

        public Camera cam;
        public float targetaspect = 1.3333334f;

        // Use this for initialization
        void Start()
        {
            // A ratio below 1 means the window is narrower than the target. A 1.25 window gives
            // 0.9375, so the view uses 93.75% of the height with 3.125% bars at top and bottom.
            float windowaspect = cam.aspect / targetaspect;
            if (windowaspect < 1.0f)
            {
                // add letter box;
                Rect camRect = cam.rect;

                camRect.width = 1.0f;
                camRect.height = windowaspect;
                camRect.x = 0;
                camRect.y = (1.0f - windowaspect) / 2.0f;

                cam.rect = camRect;
            }
            else
            {
                // ADD pillar box;
                float scalewidth = 1.0f / windowaspect;
                var camRect = cam.rect;

                // A 16:9 window (1.7778) gives a ratio of 1.3333, width 0.75 and an x offset of
                // 0.125.
                camRect.width = scalewidth;
                camRect.height = 1.0f;

                camRect.x = (1.0f - scalewidth) / 2.0f;
                camRect.y = 0;

                cam.rect = camRect;
            }
        }
    }
}
