/*
 * Holds shared direction constants, a hit-effect registry and a ground manager with the map size.
 * EffectDemage and GroundManager each store themselves in a static Instance on Awake, so the last
 * one to wake is the one found.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
    public static class Constants
    {
        public static Vector3 sEndOfWorldPos = new Vector3(0, 100, 0);
        /// <summary>
        /// BaseUnit.Awake gives every unit this vector as its starting facing.
        /// </summary>
        public static Vector3 sUpDirection = new Vector3(0.8f, 0, -0.6f);
        public static Vector3 sDownDirection = new Vector3(-0.7f, 0, +0.7f);
    }

    public class EffectDemage : MonoBehaviour
    {
        public static EffectDemage Instance;
        public GameObject[] hitEffect;
        public static List<GameObject> hitEffects = new List<GameObject>();

        public List<GameObject> explosionEffects = new List<GameObject>();

        void Awake()
        {
            // hitEffects is static, so it is emptied first and holds only the effects of the last
            // instance to wake.
            Instance = this;
            //получаем эффекты попадания
            hitEffects.Clear();
            for (int i = 0; i < hitEffect.Length; i++)
            {
                hitEffects.Add(hitEffect[i]);
            }
        }
    }
    
    public class GroundManager : MonoBehaviour
    {
        public static GroundManager Instance;
        public Vector2 mapSize;

        void Awake()
        {
            Instance = this;
        }
    }
}
