// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder (uGUI): rebuilding a layout places children on
// screen; headless, nothing is drawn, so there is nothing to rebuild.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
