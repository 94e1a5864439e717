// Stand-in for Unity's UnityEngine.UI.Image (engine not available here).
namespace UnityEngine.UI
{
    /// <summary>Which sprite it shows and how (fill, type); SetNativeSize takes the sprite's pixel size.</summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Sprite activeSprite { get { return overrideSprite != null ? overrideSprite : sprite; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        /// <summary>
        /// Uses the sprite's pixel size as is. Unity divides it by the image's pixelsPerUnit, in
        /// these properties and in SetNativeSize.
        /// </summary>
        public float preferredWidth { get { return activeSprite != null ? activeSprite.rect.width : 0f; } }
        public float preferredHeight { get { return activeSprite != null ? activeSprite.rect.height : 0f; } }

        public override void SetNativeSize()
        {
            if (activeSprite == null || rectTransform == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = activeSprite.rect.size;
        }
    }
}
