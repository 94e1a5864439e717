// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not available here).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps the scroll position as Unity's normalized position (0 = left/bottom, 1 = right/top); a change
    /// calls onValueChanged. A drag moves it by the dragged pixels over the scrollable extent (content rect
    /// minus viewport rect, when the rects have sizes). It does not glide: velocity is the drag speed while
    /// dragging and zero after.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value) return;
                m_NormalizedPosition = value;
                if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(value.x);
                if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(value.y);
                m_OnValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        private Vector2 m_LastDrag;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Any pointer button starts a drag here; Unity's ScrollRect only answers the left
            // button.
            m_LastDrag = eventData.position;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            Vector2 d = eventData.position - m_LastDrag;
            m_LastDrag = eventData.position;
            Rect view = (viewport != null ? viewport : (RectTransform)transform).rect;
            Rect full = content.rect;
            Vector2 p = m_NormalizedPosition;
            if (horizontal && full.width > view.width) p.x -= d.x / (full.width - view.width);
            if (vertical && full.height > view.height) p.y -= d.y / (full.height - view.height);
            // Elastic is clamped just like Clamped. Unity lets an elastic drag pull past the ends
            // and springs back after release.
            if (movementType != MovementType.Unrestricted) p = new Vector2(Mathf.Clamp01(p.x), Mathf.Clamp01(p.y));
            velocity = Time.unscaledDeltaTime > 0f ? d / Time.unscaledDeltaTime : Vector2.zero;
            normalizedPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
        }
    }
}
