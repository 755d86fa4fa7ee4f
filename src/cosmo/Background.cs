using UnityEngine;

namespace melritec.unity.cosmo
{
/// <summary>
/// Sets the in-game background material and dims it as a black overlay whose alpha is level would.
/// </summary>
public class Background : MonoBehaviour
{
    public float level = 0.5f;
    
    private void Start() 
    {
		PrefabsLibrary.Instance.materialManager.SetMaterial(GetComponent<UITexture>(), PrefabsLibrary.Instance.materialManager.InGameBackgroundMaterial);
		// The tint multiplies the picture: level 0.5 darkens it by half.
		GetComponent<UITexture>().color = new Color(1 - level, 1 - level, 1 - level, 1); 
		
		
		if(GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().volume = GameSettings.SoundVolume;
		}
    }
}
}
