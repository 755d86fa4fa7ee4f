/*
 * Holds a bonus spawner's settings as plain serializable data, with the round delay defaulting to
 * 3 and the counters to 0.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace melritec.unity {
    [System.Serializable]
    public class  BaseSpawnController {
        public int SpawRoundDelay;                                  // value from config
        public int CurrentCounterDelay;                             // value passed by designer
        public BonusInfoType Type;                                  // for bonus spawn

        /// <summary>
        /// Hidden in the Inspector but still serialized, because it is a public field of a
        /// serializable class.
        /// </summary>
        [UnityEngine.HideInInspector]
        public BaseBonus ControlledBonus;

        public UIButtonClick.MouseUpClickHeadler callBackRef;

        protected int CurrentDelay_;

        /// <summary>
        /// Virtual so that subclasses can act on reads and writes; the base version only stores the
        /// value in CurrentDelay_.
        /// </summary>
        public virtual int CurrentDelay {
            get { return CurrentDelay_; }
            set { CurrentDelay_ = value; }
        }

        public BaseSpawnController() {
            SpawRoundDelay = 3;
            CurrentCounterDelay = 0;
            CurrentDelay_ = 0;
            callBackRef = null;
            Type = BonusInfoType.Max;
            ControlledBonus = null;
        }
    }
}
