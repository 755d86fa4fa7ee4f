/*
 * Adds press feedback to a UIButtonClick on the same object. Start subscribes to its mouse-down
 * event, which plays a click sound at GameSettings.SoundVolume and queues the ButtonSmall
 * animation, and to its mouse-up event, which queues ButtonBig.
 */
using UnityEngine;
using melritec.unity.cosmo.tutorial;

namespace melritec.unity.cosmo
{
	public class ButtonClick : MonoBehaviour
	{
		public	delegate void Caller();
		public AudioSource audioSource;
		public bool playFromSource = false;
		public static float GUIscaleCoeff = 1f;
	
	
		public void	AddCall(Caller method)
		{			
		}
	
	
		void Start ()
		{
			// OnMouseDown
			GetComponent<UIButtonClick>().OnMouseDownClick +=  delegate {
			
				// The object's own audio is played unless playFromSource is set, in which case
				// audioSource plays instead.
				if(audio != null && playFromSource == false){
					audio.volume = GameSettings.SoundVolume;
				    audio.Play();
				}else if(playFromSource == true && audioSource != null)
				{
					audioSource.volume = GameSettings.SoundVolume;
					audioSource.Play();
				}
				if (animation != null) {animation.PlayQueued("ButtonSmall");}
			};
			// OnMouseUp
			GetComponent<UIButtonClick>().OnMouseUpClick +=  delegate {
				if (animation != null) {animation.PlayQueued("ButtonBig");}
			};
		}		
	
		public void	Test()
		{
		}
	}
}
