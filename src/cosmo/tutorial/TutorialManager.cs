/*
 * A tutorial helper created on first use that shows at most one of each aid at a time: a UI arrow
 * beside a widget, a 3D arrow at a world object, a text window, and a drag hint. Each Show method
 * first destroys the aid of its own kind that is already showing, and each Hide method destroys
 * it. Instance instantiates the prefab from PrefabsLibrary on first access and marks it to survive
 * scene loads.
 */
using UnityEngine;
using System;

namespace melritec.unity.cosmo.tutorial {
public class TutorialManager: MonoBehaviour {

	public GameObject ArrowPrefab;
	public GameObject[] Arrow3DPrefabs;
	public GameObject DragPrefab;
		
	public enum Direction {
		Left,
		Right,
		Top,
		Bottom,
		Max
	}
	
	public enum ArrowType {
		Green,
		Red,
	}
	
	/// <summary>
	/// Text windows are indexed by the Direction value, so this array must follow the enum's order.
	/// </summary>
	public GameObject[] TextWindowPrefabs;
	
	TutorialArrow		m_ArrowInstance;
	GameObject          m_Arrow3DInstance;
	TutorialTextWindow	m_TextWndInstance;
	GameObject			m_DragEffect;
	
	public float DragDuration = 2f;
	
	private static TutorialManager	m_Instance = null;
	
	public static TutorialManager Instance {
		get {
		if (m_Instance == null) {
				GameObject obj = UnityEngine.Object.Instantiate(PrefabsLibrary.Instance.TutorialManager) as GameObject;
				DontDestroyOnLoad(obj);	
				m_Instance = obj.GetComponent<TutorialManager>();
		}
		return m_Instance;
		}
	}
	
	public TutorialTextWindow ShowenTextWindow {
		get { return m_TextWndInstance; }
	}
	
	public void ShowArrowToObject(Direction arrowDir, UIWidget obj)
	{
		Vector3 arrowOffset = Vector3.zero;
		float	angle = 0f;
		
		if (m_ArrowInstance != null) {
			HideArrow();	
		}
		
		// The arrow is made a sibling of the widget, so its localPosition is in the same space as
		// the widget's.
		GameObject arrowObj = NGUITools.AddChild(obj.transform.parent.gameObject, ArrowPrefab);
		m_ArrowInstance = arrowObj.GetComponent<TutorialArrow>();
		
		switch(arrowDir) {
			case Direction.Bottom :
					// The offset is half the widget's size plus half the arrow's width; for
					// example, a widget 40 high and an arrow 20 wide put the arrow 30 units below
					// the widget.
					arrowOffset = Vector3.down * (obj.height / 2f + m_ArrowInstance.Arrow.width / 2);
					angle=90f;
					break;
			case Direction.Top :
					arrowOffset = Vector3.up * (obj.height / 2f + m_ArrowInstance.Arrow.width / 2);
					angle=-90f;
					break;
			case Direction.Left :
					arrowOffset = Vector3.left * (obj.width / 2f + m_ArrowInstance.Arrow.width / 2);
					angle=0f;
					break;
			case Direction.Right :
					arrowOffset = Vector3.right * (obj.width / 2f + m_ArrowInstance.Arrow.width / 2);
					angle=-180f;
					break;
			// Direction.Max has no placement and throws.
			default: throw new UnityException("Wrong direction");
		}
		m_ArrowInstance.transform.localPosition = obj.transform.localPosition + arrowOffset;
		m_ArrowInstance.transform.localRotation = Quaternion.AngleAxis(angle,Vector3.forward);
	}
	
	public void HideArrow()
	{
		if (m_ArrowInstance != null) {
			Destroy(m_ArrowInstance.gameObject);
		}
	}
	
	public void Show3DArrow(Direction dir,  GameObject obj) {
		Show3DArrow(dir, ArrowType.Green, obj);
	}
	
	public void Show3DArrow(Direction dir, ArrowType arrowType, GameObject obj) {
		if (m_Arrow3DInstance != null) {
			Hide3DArrow();	
		}
		
		// Only Top and Bottom move the arrow; any other direction leaves it on the object's pivot.
		Vector3 arrowPos = obj.transform.position;
		
		Renderer targetRenderer = Utils.GetRendererRecursively(obj.transform);
		// The arrow type's integer value indexes Arrow3DPrefabs, so that array must keep the
		// enum's order. The arrow is measured on its instance: a prefab's renderer has empty bounds.
		m_Arrow3DInstance = Instantiate(Arrow3DPrefabs[(int)arrowType], arrowPos, Quaternion.identity) as GameObject;
		Renderer arrowRenderer = Utils.GetRendererRecursively(m_Arrow3DInstance.transform);
		
		switch(dir) {
			case Direction.Top :
					// For example, a target 2 units tall and an arrow 1 unit tall raise the arrow
					// by 1.5.
					arrowPos.y += targetRenderer.bounds.size.y/2 + arrowRenderer.bounds.size.y/2;
					break;
			case Direction.Bottom :
					arrowPos.y -= targetRenderer.bounds.size.y/2 + arrowRenderer.bounds.size.y/2;
					break;
		}
		
		m_Arrow3DInstance.transform.position = arrowPos;
		
		// The idle animation is queued to cross-fade in after whatever is playing.
		m_Arrow3DInstance.animation.CrossFadeQueued("arrow_idle");
	}
	
	public void Hide3DArrow() {
		if (m_Arrow3DInstance != null) {
			Destroy(m_Arrow3DInstance);	
		}
	}
	
	public void ShowTextWnd(Direction direction, string text, GameObject parent)
	{
		// Each shorter overload passes null for the click handler or camera it leaves out.
		ShowTextWnd(direction, text, parent, null, null);
	}
	
	public void ShowTextWnd(Direction direction, string text, GameObject parent, Camera cam)
	{
		ShowTextWnd(direction, text, parent, null, cam);
	}
	
	public void ShowTextWnd(Direction direction, string text, GameObject parent, UIButtonClick.MouseDownClickHeadler clickHandler)
	{
		ShowTextWnd(direction, text, parent, clickHandler, null);
	}
	
	public void ShowTextWnd(Direction direction, string text, GameObject parent, UIButtonClick.MouseDownClickHeadler clickHandler, Camera cam)
	{
		if (m_TextWndInstance != null) {
			HideTextWnd();	
		}
		
		GameObject textWndObject = NGUITools.AddChild(parent, TextWindowPrefabs[(int)direction]);
		m_TextWndInstance = textWndObject.GetComponent<TutorialTextWindow>();
		
		BaseWindow baseWindow = textWndObject.GetComponent<BaseWindow>();
		if (baseWindow != null) {
			baseWindow.IsTutorial = true;
		}
		
		m_TextWndInstance.Text.text = text;
		if (clickHandler != null) {
			// The handler is added to the window's existing click event, not put in place of it.
			m_TextWndInstance.ClickHandler.OnMouseDownClick += clickHandler;
		} else {
			// With no handler, the window's collider is turned off so it does not catch clicks.
			m_TextWndInstance.ClickHandler.collider.enabled = false;
		}
		if (cam != null) {
			// The anchor is turned on against the given camera and then set to run only once.
			m_TextWndInstance.Anchor.uiCamera = cam;
			m_TextWndInstance.Anchor.runOnlyOnce = false;
			m_TextWndInstance.Anchor.enabled = true;
			m_TextWndInstance.Anchor.transform.position = new Vector3(m_TextWndInstance.Anchor.transform.position.x,
					m_TextWndInstance.Anchor.transform.position.y, 0f); //Panel with textWindow should not be scaled at all	
			m_TextWndInstance.Anchor.runOnlyOnce = true;
		}
	}
	
	public void HideTextWnd()
	{
		if (m_TextWndInstance != null) {
			Destroy(m_TextWndInstance.gameObject);	
		}
	}
	
	public void ShowDragEffect(GameObject parent, Vector3 from, Vector3 to)
	{
		if (m_DragEffect != null) {
			HideDragEffect();
		}
		
		m_DragEffect = NGUITools.AddChild(parent, DragPrefab);
		
		m_DragEffect.transform.position = from;
		// The tween's final argument is true, so from and to are world positions; the hint runs
		// from one to the other and back over DragDuration seconds, without end.
		TweenPosition tween = TweenPosition.Begin(m_DragEffect, DragDuration, to, true);
		tween.style = UITweener.Style.PingPong;
	}
	
	public void HideDragEffect()
	{
		if (m_DragEffect != null) {
			Destroy(m_DragEffect);	
		}
	}
	
}

}
