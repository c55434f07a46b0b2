// Stand-in for TextMeshPro's TMPro.TextMeshProUGUI: the UI text component. Headless there is no
// mesh, so rebuilding the font asset data and the mesh padding changes nothing.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
        public void UpdateFontAsset()
        {
        }

        public void UpdateMeshPadding()
        {
        }
    }
}
