/*
 * A camera manager that publishes itself as the static Instance, zooms by moving relative to a
 * clicked point within height limits, and scrolls a background material in step with the camera's
 * translation. Start caches the background material, which Move then offsets after the base
 * movement has run. MoveCamera tweens the camera to frame a point at its current height and
 * switches off moving input through the cosmo InputManager.
 */
using UnityEngine;
using melritec.unity.cosmo;

namespace melritec.unity
{
    public class CameraManager : BaseCameraManager
    {
        public static CameraManager Instance;
        public Renderer backObj;

        private Material m_BackMaterial;

        private void Awake()
        {
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            m_BackMaterial = backObj.material;
        }

        public override void OnCameraMove(Vector3 clickPos, float newAbsSpeed)
        {
            // Each axis is zeroed when the click lies outside the allowed bounds on that axis, so
            // the camera does not move along it.
            Vector3 direction = transform.position - clickPos;

            if (clickPos.x < xMin || clickPos.x > xMax)
            {
                direction.x = 0;
            }
            if (clickPos.z < zMin || clickPos.z > zMax)
            {
                direction.z = 0;
            }

            if (backgroundMove)
            {
                // A negative zoom speed moves the camera toward the click point only while it is
                // above height 7.5; a positive one moves it away only while it is below 30.
                if (GetCameraZoomSpeed() < 0)
                {
                    if (transform.position.y > 7.5F)
                    {
                        transform.Translate(-direction * (newAbsSpeed * 65.0f) * Time.deltaTime);
                    }
                }
                else if (GetCameraZoomSpeed() > 0)
                {
                    if (transform.position.y < 30F)
                    {
                        transform.Translate(direction * (newAbsSpeed * 65.0f) * Time.deltaTime);
                    }
                }
            }
        }

        public override void Move(bool move)
        {
            base.Move(move);
           
            if (backgroundMove)
            {
                // The two layers scroll at different rates: _Texture0 moves twice as fast as the
                // main texture, e.g. a translation.x of 10 adds 0.0008 to the main offset and
                // 0.0016 to _Texture0. In y, the main texture moves opposite to _Texture0.
                Vector2 offset = new Vector2(translation.x * 0.001f, translation.z * 0.012f);                
                m_BackMaterial.mainTextureOffset = new Vector2(m_BackMaterial.mainTextureOffset.x + offset.x * 0.08f,
                                                    m_BackMaterial.mainTextureOffset.y - offset.y * 0.018f);
                m_BackMaterial.SetTextureOffset("_Texture0", new Vector2(m_BackMaterial.GetTextureOffset("_Texture0").x + offset.x * 0.16f,
                                                     m_BackMaterial.GetTextureOffset("_Texture0").y + offset.y * 0.036f));
            }
        }

        public void MoveCamera(Vector3 pos)
        {
            MoveCamera(pos, 1.0f);
        }

        public void MoveCamera(Vector3 pos, float speed)
        {
            isMoving = true;
            melritec.unity.cosmo.InputManager.Instance.EnableMovingInput = false;
            pos.y = transform.position.y;
            // Keeps the current height and frames the point from behind, e.g. at height 17 the
            // target z is reduced by 10.
            pos.z -= transform.position.y / 1.7f;

            iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", speed, "easetype", iTween.EaseType.linear));
        }
    }
}
