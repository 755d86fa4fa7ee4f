// Stand-in for NGUI 3.x's UIAnchor (written for this project): keeps its camera and settings. No side is known, so it moves
// nothing; like NGUI's, an anchor set to run only once turns itself off after its first update.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
    public bool runOnlyOnce = true;

    void Update()
    {
        if (runOnlyOnce) enabled = false;
    }
}
