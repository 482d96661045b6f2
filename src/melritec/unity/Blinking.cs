/*
 * Makes an object pulse: each frame, Update lerps a material colour between two values and can
 * also slerp the scale. A time counter bounces between 0 and Speed for this. By default Awake
 * fades the outline colour to transparent and back. Setup methods choose the colour pair, the
 * property and the scale target, and they can switch the colouring to an NGUI texture's material.
 */
using UnityEngine;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.Internal;

namespace melritec.unity
{
    public class Blinking : MonoBehaviour
    {
        /// <summary>
        /// Seconds for one sweep; a full fade-out and return takes about twice this, so about 2.2 s
        /// at 1.1.
        /// </summary>
        public float Speed = 1.1f;
        public bool isAlphaBlink = true;

        private Color m_Begin;
        private Color m_End;
        private float m_Time;
        private bool isInit;
        private UITexture NGUIElement;
        private bool m_dir = true;
        private Vector3 m_DestScale = Vector3.zero;
        private Vector3 m_OldScale = Vector3.zero;

        // Helper Variable for blinking Color
        private string m_PropertyName = string.Empty;

        void Awake()
        {
            // Default effect: the outline colour fades to transparent and back.
            SetAlphaBlink("_OutlineColor");
        }

        /// <summary>
        /// Only takes effect if the material has the property; otherwise the earlier settings stay.
        /// </summary>
        public void SetColor(Color start, Color end, string propertyName)
        {
            if (renderer != null && renderer.material != null &&
                renderer.material.HasProperty(propertyName))
            {
                m_Begin = start;
                m_End = end;
                m_PropertyName = propertyName;
                isInit = true;
            }
        }

        public void SetColor(Color color, string propertyName)
        {
            if (renderer != null && renderer.material != null &&
                renderer.material.HasProperty(propertyName))
            {
                // Sets the colour once, then blinks it to a transparent copy of itself.
                renderer.material.SetColor(propertyName, color);
                SetAlphaBlink(propertyName);
            }
        }

        public void SetAlphaBlink(string propertyName)
        {
            if (renderer != null)
            {
                if (renderer.material != null)
                {
                    Color defalutColor = renderer.material.GetColor(propertyName);
                    m_Begin = defalutColor;
                    // The end colour keeps the RGB and sets alpha to 0, so only the opacity
                    // pulses.
                    m_End = new Color(defalutColor.r, defalutColor.g, defalutColor.b, 0);
                    m_PropertyName = propertyName;
                    isInit = true;
                }
            }
        }

        public void SetDestinationScale(Vector3 scale)
        {
            m_OldScale = transform.localScale;
            // Scaling runs in the same cycle as the colour; OnDestroy puts the saved scale back.
            m_DestScale = scale;
            isInit = true;
        }

        public void SetWidth(float width)
        {
            if (renderer.material.HasProperty("_Outline"))
            {
                renderer.material.SetFloat("_Outline", width);
            }
        }

        public void SetNGUIColor(Color start, Color end, string propertyName)
        {
            // Once a UITexture is found, Update colours its material instead of the renderer's.
            NGUIElement = GetComponent<UITexture>() as UITexture;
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
            if (NGUIElement == null) NGUIElement = GetComponent<UITexture>() as UITexture;

            if (NGUIElement.material.HasProperty("_Outline"))
            {
                NGUIElement.material.SetFloat("_Outline", width);
            }
        }

        void Update()
        {
            if (isInit)
            {
                if (NGUIElement == null)
                {
                    // At m_Time 0 the colour is m_Begin and at Speed it is m_End; Color.Lerp
                    // clamps the ratio to the range 0 to 1.
                    renderer.material.SetColor(m_PropertyName, Color.Lerp(m_Begin, m_End, m_Time / Speed));
                }
                else if (NGUIElement != null)
                {
                    NGUIElement.material.SetColor(m_PropertyName, Color.Lerp(m_Begin, m_End, m_Time / Speed));
                }

                // A zero destination means no scaling is set.
                if (m_DestScale != Vector3.zero)
                {
                    transform.localScale = Vector3.Slerp(m_OldScale, m_DestScale, m_Time / Speed);
                }

                // m_Time starts at 0 going down, so it flips upward in the first frame, climbs to
                // Speed, then flips and falls, and so on.
                if (m_dir)
                {
                    m_Time -= Time.deltaTime;
                    if (m_Time <= 0)
                    {
                        m_dir = (m_dir) ? false : true;
                    }
                }
                else
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= Speed)
                    {
                        m_dir = (m_dir) ? false : true;
                    }
                }

            }
        }

        void OnDestroy()
        {
            // Undoes any scale pulse so the object is not left at a part-way size.
            if (m_OldScale != Vector3.zero)
            {
                transform.localScale = m_OldScale;
            }
        }
    }
}
