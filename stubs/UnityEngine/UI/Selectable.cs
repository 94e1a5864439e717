// Stand-in for Unity's UnityEngine.UI.Selectable (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A control the player can use: interactable unless switched off here or by a CanvasGroup above it.</summary>
    public class Selectable : UIBehaviour
    {
        private Graphic m_TargetGraphic;

        public bool interactable { get; set; } = true;

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; }
        }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        /// <summary>interactable, and every enabled CanvasGroup above (up to one ignoring its parents) interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual void Select() { }
    }
}
