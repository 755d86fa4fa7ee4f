using UnityEngine;

// Button for NGUI: UICamera sends OnPress(true), OnPress(false) and, when the release is over
// the same collider, OnClick. Press raises OnMouseDownClick, OnClick raises OnMouseUpClick, so a
// press dragged off the button does nothing. A button is locked by turning its collider off.
public class UIButtonClick : MonoBehaviour {
    public delegate void MouseUpClickHeadler();
    public delegate void MouseDownClickHeadler();

    [field: System.NonSerialized]
    public event MouseUpClickHeadler OnMouseUpClick;
    [field: System.NonSerialized]
    public event MouseDownClickHeadler OnMouseDownClick;

    // Copied to difficultyLevel before OnMouseUpClick, so handlers read the clicked button's value.
    public int param;

    public static int difficultyLevel;

    // A GUI element took the tap; the battle input reads and clears it.
    public static bool GUIClicked;

    public float pressScale = 0.9f;
    public float pressTime = 0.08f;

    private Vector3 m_NormalScale;
    private Vector3 m_FromScale;
    // Target of the running press animation; zero while none runs.
    private Vector3 m_DestScale;
    private float m_AnimTime;
    private bool m_Pressed;

    private void Awake() {
        m_DestScale = Vector3.zero;
        m_Pressed = false;
    }

    public void AddCallback(MouseUpClickHeadler callback) {
        OnMouseUpClick += callback;
    }

    public Vector3 GetM_DestScale() {
        return m_DestScale;
    }

    private void OnPress(bool isDown) {
        if (isDown) {
            m_Pressed = true;
            GUIClicked = true;
            if (m_DestScale == Vector3.zero) {
                m_NormalScale = transform.localScale;
            }
            StartScaleTo(m_NormalScale * pressScale);
            if (OnMouseDownClick != null) {
                OnMouseDownClick();
            }
        } else if (m_Pressed) {
            m_Pressed = false;
            StartScaleTo(m_NormalScale);
        }
    }

    private void OnClick() {
        GUIClicked = true;
        difficultyLevel = param;
        if (OnMouseUpClick != null) {
            OnMouseUpClick();
        }
    }

    private void StartScaleTo(Vector3 dest) {
        m_FromScale = transform.localScale;
        m_DestScale = dest;
        m_AnimTime = 0;
    }

    private void Update() {
        if (m_DestScale == Vector3.zero) {
            return;
        }
        m_AnimTime += Time.deltaTime;
        float t = pressTime > 0 ? Mathf.Min(1f, m_AnimTime / pressTime) : 1f;
        transform.localScale = Vector3.Lerp(m_FromScale, m_DestScale, t);
        if (t >= 1f && !m_Pressed) {
            m_DestScale = Vector3.zero;
        }
    }

    private void OnDisable() {
        if (m_DestScale != Vector3.zero) {
            transform.localScale = m_NormalScale;
            m_DestScale = Vector3.zero;
        }
        m_Pressed = false;
    }
}
