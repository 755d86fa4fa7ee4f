/*
 * Displays one achievement entry: its texts, icons, borders and progress bar parts are wired to
 * this component. FadeAlpha starts an iTween value tween from vFrom to vTo over speed seconds. On
 * each update the tween calls ChangeValues, which applies the value as alpha to the icon, name,
 * description, reward title and open icon.
 */
using UnityEngine;
namespace melritec.unity.cosmo.achivements {
	#region ENUMERATIONS
		#endregion
	#region METHODS' DELEGATES
		#endregion
	public class AchiveBlock : MonoBehaviour {
	    #region Simple fields and properties
        public UILabel AchivementName;

        public UILabel AchivementDescription;

        public UILabel RewardTitle;

        public UILabel RewardDescription;

        public UISprite Title;

        public UISprite AchivementOpenIcon;

        public UITexture AchivementIcon;

        public UISprite ProgressBarFG;

        public UISprite ProgressBarLight;

        public GameObject BorderActive;

        public GameObject BorderNotActive;

        public int index;

        public  float BarSize;

        #endregion

	    #region MonoBehaviour's callbacks

        /// <summary>
        /// Called by name from the iTween onUpdate hook, so renaming it would break the fade.
        /// </summary>
        public void ChangeValues(float alpha) {
            AchivementIcon.alpha = alpha;
            AchivementName.alpha = alpha;
            AchivementDescription.alpha = alpha;
            RewardTitle.alpha = alpha;
            AchivementOpenIcon.alpha = alpha;
        }

		public void FadeAlpha(int vFrom, int vTo, float speed ) {
			iTween.ValueTo(gameObject, iTween.Hash("from", vFrom, "to", vTo, "time", speed, "onUpdate", "ChangeValues"));
		}

		void Start() {}
		#endregion

		#region Public interface
		#endregion
	}
}
