// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (UI module): keep the values set on them; the headless host draws nothing, so forcing a canvas update has nothing to do.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
