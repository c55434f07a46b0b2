// Stand-in for Unity's UnityEngine.UI.Mask, ContentSizeFitter and CanvasScaler (uGUI): the game only
// turns them on and off or finds them; headless, they have nothing to draw, size or scale.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
    }
}
