/*
 * Turns touches and clicks into selection, camera and zoom requests. Awake registers the static
 * instance and looks up the CameraManager on the main camera and the "Ground" object with its
 * HexGridController. Each frame, Update calls updateControls unless a unit has set BaseUnit.block
 * or the camera is in a scripted move. A single touch is passed to updateInputClick with a code
 * chosen by touch phase, while two touches form a pinch whose change in spread becomes a zoom
 * speed. Click positions resolve to map cells through BaseMapManager, and then to the object on
 * that cell.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
    public partial class BaseInputManager : MonoBehaviour
    {
        public float touchZoneLimit = 50.0f;
        public float cameraPushTimeout = 0.5f;
        public float zoomTouchStop = 0.1f;
        private float zoomTouchStopDistLimit = 5.0f;
        public float timeToSelectEnemy = 1.0f;

        protected Vector3 touchStartPos = Vector3.zero;

        protected Vector3 prevMousePos = Vector3.zero;
        protected bool enableMovingInput = true;

        public virtual bool EnableMovingInput
        {
            get { return enableMovingInput; }
            set { enableMovingInput = value; }
        }
       
        public static BaseInputManager BaseInstance;

        public GameObject groundPlane;
        protected CameraManager cameraManager;
        protected HexGridController groundController;

        /// <summary>
        /// Input state shared with click handling. Dropping from a pinch back to one touch resets
        /// it to WaitForInput.
        /// </summary>
        protected CurrentInputState curState = CurrentInputState.WaitForInput;

        protected float cameraMoveTime;       
        protected BaseObject selectedUnit = null;
        protected float clickTime = 0;
        protected Point lastMouseClickPoint;

        protected float GUIscaleCoeff;

        protected List<UITexture> m_PossibleDmgTextures;

        protected virtual void Awake()
        {
            BaseInstance = this;
            cameraManager = Camera.main.GetComponent<CameraManager>();
            if (cameraManager == null)
                Log.error("InputManager.Awake cameraManager == null");
            groundPlane = GameObject.Find("Ground");
            if (groundPlane == null)
                Log.error("InputManager.Awake groundPlane == null");

            groundController = groundPlane.GetComponent<HexGridController>();
        }

        /// <summary>
        /// Finger spread from the previous frame. Zero means no pinch is in progress, so the first
        /// two-touch frame only records the distance.
        /// </summary>
        float prevTouchDist = 0;
        protected virtual void Update()
        {
            if(!BaseUnit.block)
            if (!BaseCameraManager.isMoving)
            {
                updateControls();
            }
        } 

        private BaseObject objectHitTest(Vector3 point)
        {
            Ray r = Camera.main.ScreenPointToRay(point);
            Log.message("InputManager.objectHitTest point={0} dir={1}", point, r.direction);
            RaycastHit hitResult;
            if (Physics.Raycast(r, out hitResult))
            {
                Log.message("InputManager.objectHitTest hitResult.point={0} name={1}", hitResult.point, hitResult.collider.gameObject.name);
                // Returns the BaseObject on the collider that was hit, or null when that collider
                // has none.
                return hitResult.collider.gameObject.GetComponent<BaseObject>();
            }
            return null;
        }

        public void UnSelectUnit(BaseObject unitObj)
        {
            // Clears the selection only when the given object is the selected one, so other
            // selections are left alone.
            if (selectedUnit == unitObj)
                SelectUnit(null, false);
        }

		//get first object hit by ray
        private BaseObject getMouseClickObject(Vector3 mousePos)
        {
            Ray r = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hitResult;
            bool objHitted = false;
            if (Physics.Raycast(r, out hitResult))
            {
                GameObject hittedObj = hitResult.collider.gameObject;
                if ((hittedObj != null) && (hittedObj.GetComponent<BaseObject>() != null))
                {
                    objHitted = true;
                    // For units, the hit point is snapped to the unit's own position, so the cell
                    // lookup uses where the unit stands rather than where the ray met its
                    // collider.
                    if (hittedObj.GetComponent<BaseUnit>() != null)
                        hitResult.point = hittedObj.transform.position;
                }
            }
            // When no BaseObject was hit, the click falls back to the ground collider within 1000
            // units. Missing both returns null.
            if (!objHitted && !groundPlane.collider.Raycast(r, out hitResult, 1000.0f))
            {
                return null;
            }
            // The cell is stored in lastMouseClickPoint before it is checked, so it holds
            // Point.Unspecified after a click off the grid.
            lastMouseClickPoint = BaseMapManager.BaseInstance.GetCellIndexByPosition(hitResult.point);
            if (lastMouseClickPoint == Point.Unspecified)
            {
                return null;
            }
            return BaseMapManager.BaseInstance.GetObjectByCellIndex(lastMouseClickPoint);
        }

        private void updateControls()
        {
            float newCameraCurZoom = 0f;
            if (Input.touchCount == 1)
            {
                // Going from a pinch to one finger ends the pinch and resets the input state.
                if (prevTouchDist != 0)
                {
                    prevTouchDist = 0;
                    curState = CurrentInputState.WaitForInput;
                }
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    updateInputClick(1, Input.touches[0].position);
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    updateInputClick(0, Input.touches[0].position);
                }
                else if (Input.touches[0].phase == TouchPhase.Moved || curState == CurrentInputState.FirstClick)
                {
                    updateInputClick(2, Input.touches[0].position);
                }
            }
            else if (Input.touchCount == 2)
            {                
                float curTouchDist = (Input.touches[1].position - Input.touches[0].position).magnitude;

                // Fingers held still stop any running zoom.
                if (curTouchDist == prevTouchDist)
                {
                    if (cameraManager.GetCameraZoomSpeed() != 0)
                    {
                        cameraManager.SetCameraZoomSpeed(0);
                    }
                }
                else if (prevTouchDist != 0)
                {
                    float distDif = (curTouchDist - prevTouchDist);

                    // Changes under 5 pixels per frame count as a stop, which filters out jitter.
                    if (Mathf.Abs(distDif) < zoomTouchStopDistLimit)
                    {
                        newCameraCurZoom = 0;
                        cameraManager.StopZooming();
                    }
                    else
                    {
                        float
                                distX = Mathf.Abs(Input.touches[0].position.x - Input.touches[1].position.x),
                                distY = Mathf.Abs(Input.touches[0].position.y - Input.touches[1].position.y);
                        // Vector2.Min gives the lower-left corner of the box around both touches.
                        // Adding half its width and height gives the pinch centre, which becomes
                        // MousePos for the camera's zoom.
                        Vector2 midPoint = Vector2.Min(Input.touches[0].position, Input.touches[1].position);

                        cameraManager.MousePos = new Vector3(midPoint.x + distX / 2, midPoint.y + distY / 2, Camera.main.nearClipPlane);
						
                        // Spreading the fingers gives a negative speed: moving 10 pixels apart in
                        // a 1/60 s frame gives -600, which AddCameraZoomSpeed caps at -3.5.
                        newCameraCurZoom = (distDif / Time.deltaTime) * -1;
                    }
                }
                prevTouchDist = curTouchDist;
            }
            if (newCameraCurZoom != 0)
            {
                // A zoom cancels any pending pan, so the two do not run together.
                cameraManager.StopMoving();
                touchStartPos = new Vector3(0, 10, 10);
                cameraManager.AddCameraZoomSpeed(newCameraCurZoom);
            }
        }

        public BaseObject GetSelectedUnit()
        {
            return selectedUnit; 
        }
    }
}
