using UnityEngine;

// The project's variant of NGUI's UIRoot: the height limits that Size adjusts per screen.
public class UIRoot2 : MonoBehaviour {
    public int manualHeight = 720;
    public int maximumHeight = 1536;
}
