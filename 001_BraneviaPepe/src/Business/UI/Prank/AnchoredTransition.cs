/*
 * When the bound value converts to true, a coroutine makes the text fully opaque, drifts it upward
 * for a set time, glides it to a target transform's world position, fades its alpha to zero, then
 * restores the anchored position captured in Awake.
 */
using Branevia.Pepe.Common.MVVM;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Prank
{
    public class AnchoredTransition : Binding
    {
        [SerializeField]
        float m_hoverSpeed;
        [SerializeField]
        float m_hoverTime;
        [SerializeField]
        float m_transitionTime;
        [SerializeField]
        float m_decoloringTime;

        Text m_text;

        RectTransform m_transform;
        Vector2 m_initialOffset;
        public RectTransform targetTransform;

        protected override void Awake()
        {
            m_text = GetComponent<Text>();
            m_transform = transform as RectTransform;
            // Captured once, so the last step of every run puts the element back where it started.
            m_initialOffset = m_transform.anchoredPosition;
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // Null counts as false; Convert.ToBoolean turns non-zero numbers and the string "true"
            // into true.
            var boolVal = val == null ? false : Convert.ToBoolean(val);
            if(boolVal)
            {
                StartCoroutine(Play());
            }
        }

        private void OnValidate()
        {
        }

        IEnumerator Play()
        {
            float t = 0;


           
            var tx_color = m_text.color;
            tx_color.a = 1;
            m_text.color = tx_color;
            t = 0;
            while (t < m_hoverTime)
            {
                m_transform.anchoredPosition += Vector2.up * m_hoverSpeed * Time.deltaTime;
                yield return null;
                t += Time.deltaTime;
            }

            t = 0;
            while (t < m_transitionTime)
            {
                // Lerps from the current position, not the start, so the gap shrinks faster than
                // SmoothStep alone; for example, at t/time 0.5 it closes half of what is left that
                // frame.
                m_transform.position = Vector2.Lerp(m_transform.position, targetTransform.position, Mathf.SmoothStep(0f, 1f, t / m_transitionTime));
                yield return null;
                t += Time.deltaTime;
            }
            // Snaps to the exact target, since the loop can end before the lerp factor reaches 1.
            m_transform.position = targetTransform.position;
            t = 0;
            while (t < m_decoloringTime)
            {
                tx_color.a = Mathf.Lerp(1, 0, t / m_decoloringTime);
                m_text.color = tx_color;
                yield return null;
                t += Time.deltaTime;
            }
            tx_color.a = 0;
            m_text.color = tx_color;
            // The text is already transparent here, so the jump back is not visible.
            m_transform.anchoredPosition = m_initialOffset;
            yield break;
        }
    }
}
