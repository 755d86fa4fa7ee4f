using UnityEngine;

namespace melritec.unity.cosmo
{
	// The start screen. Its root (parent) lives on into the next scene, which destroys it.
	public class StartScene : MonoBehaviour
	{
		public static StartScene Instance;

		public GameObject parent;
		public UIButtonClick play;
		public UIButtonClick achievements;

		void Awake()
		{
			Instance = this;
			if (parent == null)
				parent = gameObject;
			DontDestroyOnLoad(parent);
		}

		void Start()
		{
			if (play != null)
				play.AddCallback(OnPlayClick);
			if (achievements != null)
				achievements.AddCallback(OnAchievementsClick);
		}

		void OnPlayClick()
		{
			Application.LoadLevel("SelectMission");
		}

		void OnAchievementsClick()
		{
			Application.LoadLevel("Achivements");
		}
	}
}
