// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: layout is not computed here, so rebuilds do nothing (engine not available here).
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
