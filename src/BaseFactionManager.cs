/*
 * Serializable per-faction settings plus an end-of-turn event. RiseOnEndTurn invokes every handler
 * subscribed to OnEndTurn and does nothing when there are none. SetupColorBlink gives objects with
 * a selection shader a thin yellow outline.
 */
using UnityEngine;

namespace melritec.unity
{
    [System.Serializable]
    public class BaseFactionManager
    {
        public delegate void EndTurnHandler();
        public event EndTurnHandler OnEndTurn;

        //faction data
        public Faction FactionId;
        public string Name;

        public Material factionMaterial;
        private Material sharedMaterial;

        public GameObject UnitSpawnAnim;
        public int AnimationSpeed = 2;

        public bool IsAnybodyGotAmmo
        {
            get 
            {
                return true;
            }
        }

        protected void SetupColorBlink(Transform child)
        {

            // Only renderers whose shader name contains "Selection" are changed, and that object's
            // Blinking component receives the colour and width.
            if (child.renderer != null && child.renderer.material.shader.name.Contains("Selection"))
            {
                Blinking blinking = child.transform.GetComponent<Blinking>();
                blinking.SetColor(Color.yellow, "_OutlineColor");
                blinking.SetWidth(0.0022f);
            }
        }

        public void RiseOnEndTurn()
        {
            if (OnEndTurn != null)
            {
                OnEndTurn();
            }
        }
    }
}
