using UnityEngine;

namespace melritec.unity.cosmo
{
/// <summary>
/// Sets the in-game background material and dims it with a black tint whose alpha is level.
/// </summary>
public class Background : MonoBehaviour
{
    public float level = 0.5f;
    
    private void Start() 
    {
		PrefabsLibrary.Instance.materialManager.SetMaterial(GetComponent<UITexture>(), PrefabsLibrary.Instance.materialManager.InGameBackgroundMaterial);
		// level is the alpha of a black overlay: 0.5 darkens the picture by half.
		GetComponent<UITexture>().color = new Color(0, 0, 0, level); 
		
		
		if(GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().volume = GameSettings.SoundVolume;
		}
    }
}
}
