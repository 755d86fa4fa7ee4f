/*
 * Holds build settings (a test flag, a store link and an open-missions count) on a component
 * reached through a static Instance that survives scene loads.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class Versions : MonoBehaviour
    {

        public static Versions Instance;

        public bool TestVesrion = false;

        public string appMarketURL = "market://details?id=com.example.cosmobattles";

        public int MissionsOpen = 20;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }

    }
}
