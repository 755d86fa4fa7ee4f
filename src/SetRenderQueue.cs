using UnityEngine;

// Puts the materials of the object's renderers into the given render queues (one per material
// slot, the last value for the rest), so 3D previews draw among the NGUI widgets.
public class SetRenderQueue : MonoBehaviour {
    public int[] queue = new int[] { 3000 };

    private void Start() {
        if (queue == null || queue.Length == 0) {
            return;
        }
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
            Material[] materials = r.materials;
            for (int i = 0; i < materials.Length; i++) {
                if (materials[i] != null) {
                    materials[i].renderQueue = queue[Mathf.Min(i, queue.Length - 1)];
                }
            }
        }
    }
}
