/*
 * Aligns a RectTransform's local position and size to a reference element on the chosen axes,
 * scaling the reference's values by its local scale and adding offsets. Awake caches the
 * RectTransform and destroys the component if there is none. UpdatePosition runs when Unity
 * reports a CanvasGroup change.
 */
using JetBrains.Annotations;
using UnityEngine;

[ExecuteInEditMode]
public class UIAligner : MonoBehaviour
{
    public enum UIAlignMode {
        Horizontal,
        Vertical,
        Both,
    }

    public UIAlignMode Mode;
    public RectTransform ReferenceElement;

    public Vector2 OffsetPosition;
    public Vector2 OffsetSize;

    private RectTransform m_rectTransform;

    private Vector3 m_targetPosition;
    private Vector2 m_targetSize;


    private void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        if (m_rectTransform == null)
        {
            Debug.LogWarning("UIAligner::Awake() A RectTransform is required for it to work. " +
                "This component instance will be destroyed.");
            Destroy(this);
            return;
        }

        // The z captured here is kept for every later update, since UpdatePosition only rewrites x
        // and y.
        m_targetPosition = m_rectTransform.localPosition;
        m_targetSize = m_rectTransform.sizeDelta;

    }


    private void OnCanvasGroupChanged() {
        UpdatePosition();
    }

    private void UpdatePosition() {
        // Starting from the current values leaves any axis outside Mode untouched.
        m_targetPosition.x = m_rectTransform.localPosition.x;
        m_targetSize.x = m_rectTransform.sizeDelta.x;

        m_targetPosition.y = m_rectTransform.localPosition.y;
        m_targetSize.y = m_rectTransform.sizeDelta.y;

        if (Mode == UIAlignMode.Horizontal || Mode == UIAlignMode.Both)
        {
            // E.g. a reference x of 100 at scale 0.5 with offset 10 gives 60; with no reference
            // the axis goes to 0.
            m_targetPosition.x = (ReferenceElement == null ) ?  (0) : (ReferenceElement.localPosition.x*ReferenceElement.localScale.x + OffsetPosition.x);
            m_targetSize.x = (ReferenceElement == null) ? (0) : (ReferenceElement.sizeDelta.x* ReferenceElement.localScale.x + OffsetSize.x);
        }

        if (Mode == UIAlignMode.Vertical || Mode == UIAlignMode.Both)
        {
            m_targetPosition.y = (ReferenceElement == null) ? (0) : (ReferenceElement.localPosition.y * ReferenceElement.localScale.y + OffsetPosition.y);
            // Size follows the same rule: the reference size times its scale, plus OffsetSize.
            m_targetSize.y = (ReferenceElement == null) ? (0) : (ReferenceElement.sizeDelta.y* ReferenceElement.localScale.y + OffsetSize.y);
        }

        m_rectTransform.localPosition = m_targetPosition;
        m_rectTransform.sizeDelta = m_targetSize;
    }
}
