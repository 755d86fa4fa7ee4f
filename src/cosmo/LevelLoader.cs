using UnityEngine;

namespace melritec.unity.cosmo
{
	// Scene change; the camera is for a transition.
	public class LevelLoader : MonoBehaviour
	{
		public static LevelLoader Instance;

		void Awake()
		{
			Instance = this;
		}

		public void LoadLevel(Camera cam, string sceneName)
		{
			Application.LoadLevel(sceneName);
		}
	}
}
