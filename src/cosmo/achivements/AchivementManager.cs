/*
 * Runs one achievement pop-up, with mission AI and moving input switched off while it exists. Init
 * slides the window in, plays its animation forward and then back, and slides it out before
 * destroying it and calling OnClose. OnClose shows the next queued pop-up from
 * Achivement.achivStack. After the last one it clears the queue, lets the mission show its result
 * screen and raises OnEndAnimationShow.
 */
using System;
using UnityEngine;
using System.Collections;

namespace melritec.unity.cosmo.achivements{
	public class AchivementManager : MonoBehaviour {
		public delegate void EndAnimation();
	  
		public static AchivementManager Instance;
		/// <summary>
		/// Raised only when the last pop-up in the queue closes.
		/// </summary>
		public event  EndAnimation OnEndAnimationShow;  
		
		public UITexture icon;
		public UILabel name_;
		public UILabel achivementValue;
		public UILabel RewardTitle;
		public UILabel Reach;
		public Shader ColShader;
		public string HeyzapID;
		bool m_Closed;
		
		void Start () {			
			Instance = this;
			if(Mission.Instance != null)
			{
				Mission.Instance.TurnOffAI();
			}
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = false;
			}
		}
		
		public void Init()
		{			
			StartCoroutine(waitAnimationTime());
		}
		
		IEnumerator waitAnimationTime()
		{
			iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(0, 0, 500),"time",0.5f,"islocal",true,"easetype",iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(0.7f);
			animation.Play();
			// Holds for three clip lengths. With a 1 s clip the whole pop-up lasts 0.7 + 3 + 1 +
			// 0.5 + 0.7 = 5.9 s.
			yield return new WaitForSeconds(animation["AchiveAnimation"].length*3);
			// Starting from the end at speed -1 plays the clip backwards.
			animation["AchiveAnimation"].normalizedTime = 1.0f;
			animation["AchiveAnimation"].speed = -1.0f;
			animation.Play();
			yield return new WaitForSeconds(animation["AchiveAnimation"].length+0.5f);		
			iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(0, -550, 500),"time",0.5f,"islocal",true,"easetype",iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(0.7f);		
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = true;
			}
			// Destroy takes effect at the end of the frame, so OnClose below still runs.
			Destroy(gameObject);
			OnClose();
		}
		
		public void OnClose()
		{			
			m_Closed = true;
			// The window on screen is the bottom entry, so each close pops a newer one. With A
			// shown and B and C queued, closing A shows C and closing C shows B. Closing B then
			// finds one entry and clears it.
			if(Achivement.Instance.achivStack.Count > 1)
			{
				Debug.Log(Achivement.Instance.achivStack.Count);
				var a = Achivement.Instance.achivStack.Pop();		
				Achivement.Instance.StartCoroutine(Achivement.Instance.ShowScreen(a.achivementName,a.reachValue.ToString(),a.texture,a.googlePlayID));			
			}
			else if (Achivement.Instance.achivStack.Count == 1)
			{
				Achivement.Instance.achivStack.Clear();			
				// Outside a mission there is no result screen waiting.
				if(Mission.Instance != null && Mission.Instance.achiveScreen)
				{
					Mission.Instance.ShowResultScreen();	
				}
				if(OnEndAnimationShow != null)
				{
					OnEndAnimationShow();
				}
			}
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = true;
			}
			if(Mission.Instance != null)
			{
				Mission.Instance.TurnOnAI();
			}
			DestroyObject(gameObject);
		}
		
		// A pop-up destroyed with its scene before it closed takes the queue with it, so the end
		// of the next mission does not wait for pop-ups that will never show.
		void OnDestroy()
		{
			if(!m_Closed && Achivement.Instance != null)
			{
				Achivement.Instance.achivStack.Clear();
			}
		}
	}
}
