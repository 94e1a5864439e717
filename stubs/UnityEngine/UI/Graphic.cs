// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element's colour and raycast switch; fades are applied at once.</summary>
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Writes the alpha into the color property. Unity's cross-fades tween the
            // CanvasRenderer's color instead and leave the color property unchanged.
            Color c = color;
            c.a = alpha;
            color = c;
        }

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }
}
