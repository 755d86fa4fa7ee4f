/*
 * Ping-pongs a material colour, and optionally the object's scale, between two values over Speed
 * seconds. Awake starts an alpha blink of _OutlineColor. The SetColor, SetAlphaBlink, SetNGUIColor
 * and SetDestinationScale calls replace the endpoints and switch the animation on. Update moves
 * m_Time back and forth between 0 and Speed and interpolates with m_Time / Speed, and OnDestroy
 * puts back the scale recorded before scaling began.
 */
using UnityEngine;

namespace melritec.unity
{
    public class Blinking : MonoBehaviour
    {
        private Color m_Begin;
        private Color m_End;
        /// <summary>
        /// True while m_Time counts down; m_Time starts at 0, so the first frame flips this to
        /// counting up.
        /// </summary>
        private bool m_dir = true;
        /// <summary>
        /// Zero means no scale animation; Update and OnDestroy both test against zero.
        /// </summary>
        private Vector3 m_DestScale = Vector3.zero;
        private Vector3 m_OldScale = Vector3.zero;
        private string m_PropertyName = string.Empty;
        private float m_Time;
        private bool isInit;
        private UITexture NGUIElement;

        /// <summary>
        /// Seconds for one leg of the blink; a full cycle from begin to end and back takes twice
        /// this, about 2.2 seconds at the default.
        /// </summary>
        public float Speed = 1.1f;
        public bool isAlphaBlink = true;
        
        void Awake()
        {
            SetAlphaBlink("_OutlineColor");
        }

        /// <summary>
        /// Takes effect only when the renderer's material has the property; otherwise the previous
        /// settings stay.
        /// </summary>
        public void SetColor(Color start, Color end, string propertyName)
        {
            if (renderer != null && renderer.material != null && renderer.material.HasProperty(propertyName))
            {          
                m_Begin = start;
                m_End = end;
                m_PropertyName = propertyName;
                isInit = true;
            }
        }

        /// <summary>
        /// Applies the colour immediately, then blinks its alpha from that colour to fully
        /// transparent.
        /// </summary>
        public void SetColor(Color color, string propertyName)
        {
            if (renderer != null && renderer.material != null && renderer.material.HasProperty(propertyName))
            {           
                renderer.material.SetColor(propertyName, color);
                SetAlphaBlink(propertyName);
            }
        }

        public void SetAlphaBlink(string propertyName)
        {
            if (renderer != null && renderer.material != null)
            {
                Color color = renderer.material.GetColor(propertyName);
                m_Begin = color;
                m_End = new Color(color.r, color.g, color.b, 0.0f);
                m_PropertyName = propertyName;
                isInit = true;
            }
        }

        /// <summary>
        /// Records the current scale as both the start point and the restore point; the scale then
        /// animates even if no colour was set.
        /// </summary>
        public void SetDestinationScale(Vector3 scale)
        {
            m_OldScale = transform.localScale;
            m_DestScale = scale;
            isInit = true;
        }

        public void SetWidth(float width)
        {
            if (renderer.material.HasProperty("_Outline"))
                renderer.material.SetFloat("_Outline", width);         
        }

        /// <summary>
        /// Takes effect only on an object with a UITexture; once one is found, Update drives its
        /// material instead of the renderer's.
        /// </summary>
        public void SetNGUIColor(Color start, Color end, string propertyName)
        {
            NGUIElement = GetComponent<UITexture>();
            if (NGUIElement != null)
            {
                m_Begin = start;
                m_End = end;
                m_PropertyName = propertyName;
                isInit = true;
            }
        }

        public void NGUISetWidth(float width)
        {
            if (NGUIElement == null)
                NGUIElement = GetComponent<UITexture>();
            if (NGUIElement.material.HasProperty("_Outline"))
                NGUIElement.material.SetFloat("_Outline", width);
        }
        
        void Update()
        {
            if (isInit)
            {
                // Once a UITexture is set it takes priority over the renderer; with neither, only
                // the scale blinks.
                if (NGUIElement == null && renderer != null) 
                    renderer.material.SetColor(m_PropertyName, Color.Lerp(m_Begin, m_End, m_Time / Speed));
                else if (NGUIElement != null)
                    NGUIElement.material.SetColor(m_PropertyName, Color.Lerp(m_Begin, m_End, m_Time / Speed));

                if (m_DestScale != Vector3.zero)
                    transform.localScale = Vector3.Slerp(m_OldScale, m_DestScale, m_Time / Speed);

                // m_Time can overshoot by up to one frame before the direction flips; both
                // interpolations clamp, so the endpoints hold.
                if (m_dir)
                {
                    m_Time -= Time.deltaTime;
                    if (m_Time <= 0)
                        m_dir = !m_dir;
                }
                else
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= Speed)
                        m_dir = !m_dir;
                }
            }
        }

        /// <summary>
        /// Restores the original scale only when SetDestinationScale recorded one.
        /// </summary>
        void OnDestroy()
        {
            if (m_OldScale != Vector3.zero)
                transform.localScale = m_OldScale;
        }
    }
}
