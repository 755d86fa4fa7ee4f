/*
 * A tutorial window that gives TutorialManager its label, click handler and anchor.
 */
using UnityEngine;

namespace melritec.unity.cosmo.tutorial {
public class TutorialTextWindow: BaseWindow {
	
	public UILabel 		Text;
	public UIButtonClick	ClickHandler;
	public UIAnchor		Anchor;
	
}

}
