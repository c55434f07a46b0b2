// Stand-in for Unity's UnityEngine.UI.RawImage (uGUI): shows a texture; the game only reads its
// material and enabled state, which come from Graphic and Behaviour.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
