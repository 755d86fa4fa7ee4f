/*
 * Debug panel that wires seven buttons to toggles that switch groups of scene content on and off.
 * The animation, light and unit toggles flip every object found, using the first object's state to
 * pick the direction, so mixed states become uniform. The other four toggles each invert one root
 * object's active state.
 */
using UnityEngine;
using melritec.unity.cosmo;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
    public class PerformanceTest : MonoBehaviour
    {
        public UIButtonClick OffAnimationButtons;
        public UIButtonClick OffLights;
        public UIButtonClick OffUnits;
        public UIButtonClick OffUIs;
        public UIButtonClick OffBGs;
        public UIButtonClick OffDecor;
        public UIButtonClick OffGroud;
        public GameObject UIRoot;
        public GameObject DecotarionRoot;
        public GameObject GroundRoot;
        public GameObject BGRoot;

        void Start()
        {
            OffAnimationButtons.OnMouseUpClick += () => { OffAnims(); };
            OffLights.OnMouseUpClick += () => { OffLight(); };
            OffUnits.OnMouseUpClick += () => { OffUnit(); };
            OffUIs.OnMouseUpClick += () => { OffUI(); };
            OffBGs.OnMouseUpClick += () => { OffBG(); };
            OffDecor.OnMouseUpClick += () => { OffDecoration(); };
            OffGroud.OnMouseUpClick += () => { OffGround(); };
        }
        void OffAnims()
        {
            Animation[] anims = FindObjectsOfType(typeof(Animation))  as Animation[];
            // Needs at least one Animation in the scene; all of them take the inverse of element
            // 0's state.
            bool isOn = anims[0].enabled;
            for (int i = 0; i < anims.Length; i++)
            {
                anims[i].enabled = !isOn;
            }
        }

        void OffLight()
        {
            // As OffAnims: the first light's state sets the direction for all of them.
            Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
            bool isOn = lights[0].enabled;
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].enabled = !isOn;
            }
        }

        /// <summary>
        /// Filled on first use and then kept. FindObjectsOfType skips inactive objects, so a fresh
        /// search after hiding them would find nothing to turn back on.
        /// </summary>
        List<BaseObject> UnitObjs;
        void OffUnit()
        {
            if (UnitObjs == null)
            {
                // Units are added before buildings, so the first unit's active state decides the
                // direction for both.
                UnitObjs = new List<BaseObject>(FindObjectsOfType(typeof(Unit)) as Unit[]);
                UnitObjs.AddRange(FindObjectsOfType(typeof(Building)) as Building[]);
            }
            bool isOn = UnitObjs[0].gameObject.activeSelf;
            for (int i = 0; i < UnitObjs.Count; i++)
            {
                UnitObjs[i].gameObject.SetActive(!isOn);
            }
        }

        void OffUI()
        {
            UIRoot.SetActive(!UIRoot.activeSelf);
        }
        void OffBG()
        {
            BGRoot.SetActive(!BGRoot.activeSelf);
        }

        void OffDecoration()
        {
            DecotarionRoot.SetActive(!DecotarionRoot.activeSelf);
        }

        void OffGround()
        {
            GroundRoot.SetActive(!GroundRoot.activeSelf);
        }
    }
}
