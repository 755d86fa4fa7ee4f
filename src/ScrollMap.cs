/*
 * Lets the player drag a map sideways with the mouse, keeps it within an x range of its parent's
 * space, and can glide it so a chosen mission sits at the screen center. Update runs three
 * movements that share the transform: a drag that follows the pointer while the button is held
 * after pressing on an object tagged Map, a short momentum glide after release, and a timed lerp
 * started by ScrollCamera. Drag and momentum pass through CheckCameraOnBorder, which clamps the
 * local x and tweens the map when its collider no longer covers a screen edge. A drag cannot begin
 * while the timed lerp runs.
 */
using melritec.unity.cosmo;
using UnityEngine;

public class ScrollMap : MonoBehaviour {

    /// <summary>
    /// Set in Awake; holds the most recently awakened instance.
    /// </summary>
    public static ScrollMap Instance;

    /// <summary>
    /// World points at the left and right screen edges at mid height, sampled once in Awake, so a
    /// later camera move or resize does not change them.
    /// </summary>
    private Vector3 m_leftBorder;
    private Vector3 m_rightBorder;

    /// <summary>
    /// Local x range of the map: the start is the upper limit and the end the lower, as Mathf.Clamp
    /// takes the end as its minimum. Awake rescales the end for the aspect ratio.
    /// </summary>
    private float m_MapStartPosition = 825.0f;
    private float m_MapEndPosition = -1600.0f;

    private Vector3 m_mouseWorld = Vector3.zero;
    /// <summary>
    /// World x offset from the pointer to the map, taken at press, so the grabbed point stays under
    /// the pointer while dragging.
    /// </summary>
    private float m_MouseDeltaX;

    private bool m_scrollMap;

    private BoxCollider col;

    #region CheckMouseMomentum

    private bool m_CanScrollCamera;

    private bool m_MomentumMovement;
    private float m_MapPrevXPos;
    /// <summary>
    /// Last per-frame x change of the map; on release it becomes the momentum start speed, and
    /// momentum moves by it each frame, unscaled by frame time.
    /// </summary>
    private float m_MapScrollSpeed;
    private float m_CurMomentumTime;
    private float m_MomentumStartSpeed;
    private float m_MomentumTotalTime = 0.2f;

    #endregion

    #region Scroll Map

    private float m_CurTime;
    private float m_TotalTime = 0.5f;
    private Vector3 m_ScrollMapStartPosition = Vector3.zero;
    private Vector3 m_ScrollMapEndPosition = Vector3.zero;

    /// <summary>
    /// A quarter of the screen width in world units: half the distance from the left edge to the
    /// center.
    /// </summary>
    private float m_ScreenHalfDistance;

    #endregion

    void Awake() {
        Instance = this;

        m_leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, 0));
        m_rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0.5f, 0));

        col = GetComponentInChildren<BoxCollider>();

        float screenRatio = (float)Screen.width / Screen.height;

        float multuply = 1.33f / screenRatio;

        // Simplifies to the end times multuply. For 16:9 the ratio is about 1.78, multuply about
        // 0.75 and the end about -1197; at 4:3 it stays near -1596, so wider screens get a shorter
        // range.
        m_MapEndPosition = m_MapEndPosition - (m_MapEndPosition - (m_MapEndPosition * multuply));

        transform.localPosition = new Vector3(m_MapStartPosition, transform.localPosition.y, transform.localPosition.z);

        m_ScreenHalfDistance = (Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)).x - Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, 0)).x) / 2;
    }

    // Update is called once per frame

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // A press starts with no speed, so only a drag of this press can start momentum.
            m_MapScrollSpeed = 0.0f;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.tag == "Map") {
                    if (m_MomentumMovement) {
                        m_MomentumMovement = false;
                        m_CurMomentumTime = 0.0f;
                    }

                    if (!m_CanScrollCamera) {
                        m_mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        m_MouseDeltaX = transform.position.x - m_mouseWorld.x;
                        m_scrollMap = true;
                    }
                }
            }
        }

        if (Input.GetMouseButton(0)) {
            if (m_scrollMap) {
                m_MapPrevXPos = transform.position.x;

                // Uses the pointer point sampled at press or on the previous frame; the new sample
                // is taken after this, for the next frame.
                transform.position = new Vector3(m_mouseWorld.x + m_MouseDeltaX, transform.position.y, transform.position.z);

                m_mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                CheckCameraOnBorder();

                // Measured after clamping, so a drag held against a limit records zero speed.
                m_MapScrollSpeed = transform.position.x - m_MapPrevXPos;
            }
        }

        if (Input.GetMouseButtonUp(0)) {
            if (m_scrollMap) {
                m_scrollMap = false;
            }

            // A release without any drag keeps the zero speed set at press and starts no momentum.
            if (m_MapScrollSpeed != 0.0f) {
                m_MomentumStartSpeed = m_MapScrollSpeed;
                m_MomentumMovement = true;
            }
        }

        if (m_MomentumMovement) {
            transform.Translate(new Vector3(m_MapScrollSpeed, 0, 0));

            // The map is clamped after each momentum step, so even the last step never leaves
            // it beyond its range.
            CheckCameraOnBorder();

            // Speed falls linearly to zero over m_MomentumTotalTime; with a start of 10 units it
            // is 5 after 0.1 s.
            m_MapScrollSpeed = Mathf.Lerp(m_MomentumStartSpeed, 0.0f, m_CurMomentumTime / m_MomentumTotalTime);

            m_CurMomentumTime += Time.deltaTime;

            if (m_CurMomentumTime >= m_MomentumTotalTime) {
                m_MomentumMovement = false;
                m_CurMomentumTime = 0.0f;
            }
        }

        if (m_CanScrollCamera) {
            m_CurTime += Time.deltaTime;

            transform.position = Vector3.Lerp(m_ScrollMapStartPosition, m_ScrollMapEndPosition, m_CurTime / m_TotalTime);

            // This clamp keeps the lerp within range even when its target lies beyond it.
            transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, m_MapEndPosition, m_MapStartPosition), transform.localPosition.y, transform.localPosition.z);

            if (m_CurTime >= m_TotalTime) {
                m_CanScrollCamera = false;
                m_CurTime = 0.0f;
            }
        }
    }

    public void ScrollCamera(int index) {
        //middle of screen
        Vector3 middleOfScreen = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        middleOfScreen = new Vector3(middleOfScreen.x,middleOfScreen.y,SelectMission.Instance.Mission[index].transform.position.z);

        Vector3 mission = SelectMission.Instance.Mission[index].transform.position;
        mission = new Vector3(mission.x,0,mission.z);
        float distance = Vector3.Distance(mission, middleOfScreen);

        Vector3 dirDiff = middleOfScreen - mission;
        // normalized.x times distance equals dirDiff.x, so the map moves by the mission's x offset
        // from the screen center and the mission ends centered.
        Vector3 newPos = new Vector3(transform.position.x + dirDiff.normalized.x * distance, transform.position.y, transform.position.z);

        // Each flag is cleared once read, so its quarter-screen shift applies to one call only.
        // Coming back from unit choice, indices 6 and up shift right and 4 and 5 shift left; from
        // the result screen, 4 and up shift left.
        if (GameSettings.Instance.ChooseUnitsBackSelect) {
            GameSettings.Instance.ChooseUnitsBackSelect = false;

            if (index >= 6) {
                newPos.x += m_ScreenHalfDistance;
            } else if (index >= 4) {
                newPos.x -= m_ScreenHalfDistance;
            }
        } else if (GameSettings.Instance.ResultScreenNextMissionSelect) {
            GameSettings.Instance.ResultScreenNextMissionSelect = false;

            if (index >= 4) {
                newPos.x -= m_ScreenHalfDistance;
            }
        }

        m_ScrollMapStartPosition = transform.position;
        m_ScrollMapEndPosition = newPos;

        m_CanScrollCamera = true;
    }

    private void CheckCameraOnBorder() {
        transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, m_MapEndPosition, m_MapStartPosition), transform.localPosition.y, transform.localPosition.z);

        // A collider left edge inside the screen leaves a gap at the left, so drag and momentum
        // stop and the map is tweened; the right test mirrors this.
        if (col.bounds.min.x > m_leftBorder.x) {
            if (m_MomentumMovement)
                m_MomentumMovement = false;

            m_scrollMap = false;

            MoveMapBack(new Vector3(m_MapStartPosition, 0, transform.localPosition.z));
        }

        if (col.bounds.max.x < m_rightBorder.x) {
            if (m_MomentumMovement)
                m_MomentumMovement = false;

            m_scrollMap = false;

            MoveMapBack(new Vector3(m_MapEndPosition, 0, transform.localPosition.z));
        }
    }

    /// <summary>
    /// Same edge tests with inclusive comparisons, but without clamping or stopping drag or
    /// momentum.
    /// </summary>
    private void CheckCameraOnBorderFocus() {
        if (col.bounds.min.x >= m_leftBorder.x) {
            MoveMapBack(new Vector3(m_MapStartPosition, 0, transform.localPosition.z));
        }

        if (col.bounds.max.x <= m_rightBorder.x) {
            MoveMapBack(new Vector3(m_MapEndPosition, 0, transform.localPosition.z));
        }
    }

    void MoveMapBack(Vector3 pos) {
        // The tween's x comes from the current local x clamped to the range, not from the caller's
        // x; y goes to 0 over a linear 0.5 s local move.
        pos.x = Mathf.Clamp(transform.localPosition.x, m_MapEndPosition, m_MapStartPosition);

        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.linear, "islocal", true));
    }
}
