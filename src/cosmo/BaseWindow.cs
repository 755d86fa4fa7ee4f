/*
 * Window base that pushes itself onto WindowsManager at Start unless it is a tutorial. On close it
 * pops itself, then destroys a normal window, hides a hidden one and leaves a tutorial one in
 * place.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class BaseWindow : MonoBehaviour 
{
    public bool IsHiddenWindow;

    public bool IsTutorial;
    
	// Base window methods
	
	protected virtual void Start() 
	{
        if (!IsTutorial)
		    WindowsManager.Instance.Push(this);
	}
	
	public virtual void CloseWndHandler()
	{		
		WindowsManager.Instance.Pop(this);

        if (!IsHiddenWindow && !IsTutorial) 
        {
            Destroy(gameObject);
        }
        else if (IsHiddenWindow)
        {
            gameObject.SetActive(false);            
        }
	}
}
}
