/*
 * Drives the main camera: gliding to a chosen object through accelerate, cruise and brake phases,
 * dragging with the mouse, coasting after release, and a zoom speed that decays each frame. Update
 * does nothing while the static isMoving flag is set. A nonzero destinationCameraPoint means a
 * move is under way; SetTarget, ShowTarget and GoToScreenPoint set it, and StopMoving resets it to
 * zero. Zoom speed comes from AddCameraZoomSpeed or SetCameraZoomSpeed, decays in Update, and is
 * passed with the world point under MousePos to the OnCameraMove hook, which subclasses override
 * to apply it.
 */
using UnityEngine;

namespace melritec.unity
{
    public class BaseCameraManager : MonoBehaviour
    {
        //Camera
        protected float cameraTouchMoveSpeed = 30.0f;
        protected float cameraTargetMoveSpeed = 15.0f;
        private float cameraMaxZoomSpeed = 0.5f;
        private float cameraMinZoomSpeed = 0.1f;
        public static bool  backgroundMove = true;
        /// <summary>
        /// Scales screen pixels into world units in GoToScreenPoint: a 100-pixel drag moves the
        /// camera 5 units.
        /// </summary>
        protected float screenToCameraCoeff = 0.05f;
        protected float cameraMaxZoom = 2f;
        protected float cameraMinZoom = 0.5f;
        
        private float curCameraZoom;

        protected float cameraAccel = 0.5f;
        protected float maxSpeed = 0.5f;
        protected float minSpeed = 0.01f;
        /// <summary>
        /// Fraction of the glide distance spent speeding up at the start and slowing down at the
        /// end. SetTarget turns it into accelDist.
        /// </summary>
        protected float accelZone = 0.15f;
        protected float DragSpeed = 0.4f;
        protected Vector3 translation;
        protected float inertTime = 0;
        public float zMin;
        public float zMax;
        public float xMax;
        public float xMin;
        private bool inert;
        [System.NonSerialized]
        public float cameraFocusSpeed = 0.25f;
        private float cameraMoveSpeed;

        private GameObject targetObject = null;
        private Vector3 startCameraPoint = Vector3.zero;
        private Vector3 destinationCameraPoint = Vector3.zero;
        private Vector3 start2DPoint = Vector3.zero;
        private Vector3 destination2DPoint = Vector3.zero;

        [System.NonSerialized]
        public Vector3 MousePos = Vector3.zero;

        //accelerate camera moving
        float accelDist;
        /// <summary>
        /// Glide phase: 1 accelerating, 2 cruising, 3 braking. It stays 0 until SetTarget sets it
        /// to 1.
        /// </summary>
        int targetMoveMode = 0;
        private float spendDist = 0;

        public float GetCameraZoomSpeed()
        {
            return cameraCurZoomSpeed;
        }

        public void SetCameraZoomSpeed(float value)
        {
            cameraCurZoomSpeed = value;
        }

        protected virtual void Start()
        {
            curCameraZoom = 1;
        }

        private float cameraCurZoomSpeed = 0f;
        private float zoomSpendTime = 0f;
        private float cameraHeight;
        private float scaleRes;
        public static bool isMoving = false;
        private void Update()
        {
            if (isMoving)
                return;
            // Coasting runs every frame before any movement, and does nothing unless a mouse
            // release has switched inert on.
            Inertion(inert);
            Vector3 toMove = Vector3.zero;

            // Vector3.zero serves as the no-move marker that StopMoving sets.
            if(destinationCameraPoint != Vector3.zero)
            {
                float dist = Vector3.Distance(destinationCameraPoint, transform.position);
                Vector3 dir = Vector3.Normalize(destinationCameraPoint - transform.position);            

                if (targetObject != null)
                {
                    switch (targetMoveMode)
                    { 
                        case 1:
                            // Speed grows by cameraAccel per second until it reaches maxSpeed or
                            // accelDist has been covered. With the defaults of 0.5 and 0.5, the
                            // cap is reached after one second.
                            cameraMoveSpeed += cameraAccel * Time.deltaTime;
                            if (cameraMoveSpeed > maxSpeed)
                            {
                                cameraMoveSpeed = maxSpeed;
                                targetMoveMode = 2;
                            }
                            toMove = dir * cameraMoveSpeed * Time.deltaTime;
                            spendDist += toMove.magnitude;
                            if (spendDist > accelDist)
                                targetMoveMode = 2;
                            break;
                        case 2:
                            toMove = dir * cameraMoveSpeed * Time.deltaTime;                     
                            // Switches to braking once the distance left after this step falls
                            // inside accelDist, mirroring the acceleration zone.
                            if (dist - toMove.magnitude < accelDist)
                                targetMoveMode = 3;
                            break;
                        case 3:
                            cameraMoveSpeed -= cameraAccel * Time.deltaTime;

                            // Speed is floored at minSpeed, so the camera keeps creeping toward
                            // the target instead of stalling.
                            if (cameraMoveSpeed < minSpeed)
                                cameraMoveSpeed = minSpeed;
                            toMove = dir * cameraMoveSpeed * Time.deltaTime;
                            break;
                    }
                }
                else
                {
                    cameraMoveSpeed = 8.0f;                    
                    toMove = dir * cameraMoveSpeed * Time.deltaTime;
                }
                // A glide to a target takes the step from the phases above; otherwise Move(true)
                // shifts the camera by mouse-axis drag.
                if (targetObject != null)
                    transform.position += toMove;
                else
                    Move(true); 

                // Releasing the mouse ends the move and starts coasting with inertTime 2, which
                // Inertion counts down.
                if (Input.GetMouseButtonUp(0))
                {
                    StopMoving();
                    inertTime = 2;
                    inert = true;
                }
            }
            if (cameraCurZoomSpeed != 0f)
            {
                // zoomSpendTime accumulates from the last AddCameraZoomSpeed call, so each frame
                // subtracts a larger amount and the decay speeds up.
                zoomSpendTime += Time.deltaTime;
                float absCurSpeed = Mathf.Abs(cameraCurZoomSpeed) - zoomSpendTime * 2;
                // Without a pointer position no world point can be computed, so the zoom value is
                // left unchanged this frame, though zoomSpendTime keeps growing.
                if (MousePos == Vector3.zero) return;
                Vector3 clickPos = Camera.main.ScreenToWorldPoint(MousePos);

                toMove = transform.position;

                toMove.y /= curCameraZoom;
                
                curCameraZoom += cameraCurZoomSpeed * Time.deltaTime;

                // Once the decayed speed falls to cameraMinZoomSpeed (0.1) or below, zooming
                // stops.
                if (absCurSpeed > cameraMinZoomSpeed)
                {
                    cameraCurZoomSpeed = absCurSpeed * Mathf.Sign(cameraCurZoomSpeed);
                }
                else
                {
                    cameraCurZoomSpeed = 0;
                }

                // Zoom is held between cameraMinZoom and cameraMaxZoom (0.5 to 2 by default), and
                // reaching either end also stops the zoom speed.
                if (curCameraZoom < cameraMinZoom)
                {
                    curCameraZoom = cameraMinZoom;
                    cameraCurZoomSpeed = 0;
                }
                else if (curCameraZoom > cameraMaxZoom)
                {
                    curCameraZoom = cameraMaxZoom;
                    cameraCurZoomSpeed = 0;
                }

                toMove.y *= curCameraZoom;

                // The base hook is empty, so the zoom has an effect only when a subclass applies
                // it.
                OnCameraMove(clickPos, absCurSpeed);
            }
        }

        public virtual void OnCameraMove(Vector3 clickPos, float newAbsSpeed)
        {
        }

        public virtual void Move(bool move)
        {
            if (move)
            {
                cameraHeight = transform.position.y;
                // Drag scale follows camera height: at y = 30 it is 0.4, so a higher camera pans
                // farther for the same mouse movement.
                DragSpeed = cameraHeight / 75;
                inertTime = 0;
                // Dragging cancels any coasting left over from an earlier release.
                Inertion(false);
                translation = Vector3.zero;
                // Subtracting the mouse axes moves the camera opposite to the pointer, so the
                // ground follows the cursor. Mouse Y maps to world z.
                translation -= new Vector3(Input.GetAxis("Mouse X") * DragSpeed, 0, Input.GetAxis("Mouse Y") * DragSpeed);
                Vector3 vecCam = transform.position + translation;
                // Each axis is dropped separately when it would leave the xMin..xMax or zMin..zMax
                // box, so the camera can still slide along an edge.
                if (vecCam.x > xMax || vecCam.x < xMin)
                    translation.x = 0f;
                if (vecCam.z > zMax || vecCam.z < zMin)
                    translation.z = 0f;
                camera.transform.position += translation;
                translation -= new Vector3(Input.GetAxis("Mouse X") * DragSpeed * 0.00001f, 0, Input.GetAxis("Mouse Y") * DragSpeed * 0.00001f);
            }            
        }

        public void Inertion(bool inertion)
        {
            if (inertion)
            {
                // Each frame multiplies the previous step by inertTime/2 while inertTime falls by
                // 0.05 per frame, not per second. Starting from 2, the factors run 1, 0.975, 0.95
                // and so on, compounding over about 40 frames.
                translation = new Vector3(translation.x * inertTime * .5f, 0, translation.z* inertTime * .5f);
                Vector3 vecCam = transform.position + translation;
                if (vecCam.x > xMax || vecCam.x < xMin)
                    translation.x = 0f;
                if (vecCam.z > zMax || vecCam.z < zMin)
                    translation.z = 0f;
                camera.transform.position += translation;
                inertTime -= 0.05f;
                if (inertTime < 0f)
                {
                    inertTime = 0;
                    inert = false;
                }
            }
        }

        public void SetTarget(GameObject pTarget)
        {
            // The destination takes the target's x and z but keeps the camera's current height.
            // The glide restarts from speed zero in phase 1. For a 20-unit trip, accelDist is 3.
            targetObject = pTarget;
            startCameraPoint = transform.position;            
            destinationCameraPoint.x = pTarget.transform.position.x;
            destinationCameraPoint.y = startCameraPoint.y;
            destinationCameraPoint.z = pTarget.transform.position.z;
            float dist = Vector3.Distance(destinationCameraPoint, transform.position);
            accelDist = dist * accelZone;
            targetMoveMode = 1;
            cameraMoveSpeed = 0;
            spendDist = 0;
        }

        public void ShowTarget(GameObject pTarget)
        {
            Vector3 pos = Camera.main.WorldToViewportPoint(pTarget.transform.position);
            // Objects already inside the viewport, allowing a 1 percent margin on each side, leave
            // the camera where it is.
            if (pos.x > 0.01 && pos.x < 0.99 && pos.y > 0.01 && pos.y < 0.99)
                return;
            SetTarget(pTarget);
        }

        /// <summary>
        /// Records the touch-down point and the camera's position, mapping screen y onto z.
        /// GoToScreenPoint measures from these, so this must be called first.
        /// </summary>
        public void PrepareToScreenPointMove(Vector3 pPoint)
        {
            targetObject = null;
            start2DPoint.x = pPoint.x;
            start2DPoint.z = pPoint.y;
            startCameraPoint = transform.position;
            cameraMoveSpeed = cameraTouchMoveSpeed;
        }

        public void GoToScreenPoint(Vector3 pPoint)
        {
            if (isMoving)
                return;
            destination2DPoint.x = pPoint.x;
            destination2DPoint.z = pPoint.y;

            // The camera moves opposite to the finger: a drag of 100 pixels to the right sets the
            // destination 5 units toward negative x from where the drag began.
            destinationCameraPoint = startCameraPoint - (destination2DPoint - start2DPoint) * screenToCameraCoeff;                
        }

        public void StopMoving()
        {
            destinationCameraPoint = Vector3.zero;
        }

        public void StopZooming()
        {
            cameraCurZoomSpeed = 0;
        }

        public void AddCameraZoomSpeed(float pZoomSpeed)
        {
            // Requests above cameraMaxZoomSpeed (0.5) are replaced by a fixed ±3.5 (0.5 × 7), so
            // every fast pinch starts at the same speed. Smaller requests pass through unchanged.
            if (Mathf.Abs(pZoomSpeed) > cameraMaxZoomSpeed)
            {
                cameraCurZoomSpeed = cameraMaxZoomSpeed * Mathf.Sign(pZoomSpeed) * 7.0f;
            }
            else
            { 
            cameraCurZoomSpeed = pZoomSpeed;
            }
            // Restarts the decay clock, so the new speed decays from its full value.
            zoomSpendTime = 0f;
        }
    }
}
