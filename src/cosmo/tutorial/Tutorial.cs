using UnityEngine;

namespace melritec.unity.cosmo.tutorial
{
    // The scripted tutorials of the mission map, the squad screen and the first battle, with
    // "passed" flags kept in PlayerPrefs. Made on first use and kept across scenes.
    public class Tutorial : MonoBehaviour
    {
        private static Tutorial m_Instance;

        // The tutorial scripts come with issue 8. Until then every tutorial counts as
        // passed, so that nothing waits for one (the battle sets up its UI only when
        // isTutorialBattlePassed).
        private static readonly bool m_HasScripts = false;

        public static Tutorial Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject obj = new GameObject("Tutorial");
                    DontDestroyOnLoad(obj);
                    m_Instance = obj.AddComponent<Tutorial>();
                }
                return m_Instance;
            }
        }

        public bool isTutorialBattlePassed
        {
            get { return IsPassed("TutorialBattle"); }
        }

        public bool isTutorialSelectMissionPassed
        {
            get { return IsPassed("TutorialSelectMission"); }
        }

        public bool isTutorialSelectUnitsPassed
        {
            get { return IsPassed("TutorialSelectUnits"); }
        }

        public bool isTutorialUpgradeUnitsPassed
        {
            get { return IsPassed("TutorialUpgradeUnits"); }
        }

        // Whether the info on a newly available unit class has been shown.
        public bool IsTutorialShowUnitInfo(UnitClassType type)
        {
            return IsPassed("TutorialUnitInfo" + (int)type);
        }

        public void StartBattleTutorial()
        {
            // The tutorial scripts come with issue 8.
        }

        public void StartTutorialSelectMission()
        {
            // The tutorial scripts come with issue 8.
        }

        public void StartSelectSecondMisssionTutorial()
        {
            // The tutorial scripts come with issue 8.
        }

        public void StartTutorialSelectUnits()
        {
            // The tutorial scripts come with issue 8.
        }

        public void StartTutorialUpgradeUnits()
        {
            // The tutorial scripts come with issue 8.
        }

        public void ShowTutorialNewUnitInfo(UnitClassType type)
        {
            // The tutorial scripts come with issue 8.
        }

        private static bool IsPassed(string key)
        {
            return !m_HasScripts || PlayerPrefs.GetInt(key) == 1;
        }
    }
}
