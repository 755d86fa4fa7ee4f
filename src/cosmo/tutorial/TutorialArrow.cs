/*
 * Moves the arrow back and forth along its right axis by half the arrow sprite's height, over
 * MoveTime seconds.
 */
using UnityEngine;

namespace melritec.unity.cosmo.tutorial {
public class TutorialArrow: MonoBehaviour {
	public UISprite Arrow;
	public float MoveTime = 0.7f;	
	
	void Start() {
		TweenPosition tween = TweenPosition.Begin(this.gameObject, MoveTime,
			this.transform.localPosition - this.transform.right * Arrow.height/2f, false);
		tween.style = UITweener.Style.PingPong;
		
	}
}
	

}
