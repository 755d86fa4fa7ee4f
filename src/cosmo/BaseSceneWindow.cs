using UnityEngine;

namespace melritec.unity.cosmo
{
/// <summary>
/// Holds the most recently awoken scene window in a static reference.
/// </summary>
public class BaseSceneWindow : MonoBehaviour 
{
	public static BaseSceneWindow BaseInstance;
	
	// Awake - instance singleton init
	
	protected virtual void Awake()
	{
		if (BaseInstance != null)
			BaseInstance = null;
		
		// A later Awake replaces the previous instance.
		BaseInstance = this;
	}
	
	// SW events handlers
	
	public virtual void CloseWndHandler()
	{
	}
}
}
