namespace melritec.unity {
    using UnityEngine;

    // Marks the "Ground" object of a battle scene; BaseInputManager only fetches it.
    public class HexGridController : MonoBehaviour {
    }
}
