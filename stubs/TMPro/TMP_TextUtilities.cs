// Stand-in for TextMeshPro's TMPro.TMP_TextUtilities.FindIntersectingLink. Headless there is no
// glyph layout, so the rule is: when the position lies inside the text's rect (taken in world
// units, as on a Screen Space Overlay canvas where they are screen pixels; the camera is not used)
// the first link of the text is hit (index 0); otherwise, or when the text has no link, -1.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text.textInfo.linkCount == 0)
            {
                return -1;
            }
            RectTransform rt = text.rectTransform;
            if (rt == null)
            {
                return -1;
            }
            Rect r = rt.rect;
            Vector3 origin = rt.position;
            Vector3 scale = rt.lossyScale;
            float xMin = origin.x + r.xMin * scale.x;
            float xMax = origin.x + r.xMax * scale.x;
            float yMin = origin.y + r.yMin * scale.y;
            float yMax = origin.y + r.yMax * scale.y;
            bool inside = position.x >= Mathf.Min(xMin, xMax) && position.x <= Mathf.Max(xMin, xMax)
                && position.y >= Mathf.Min(yMin, yMax) && position.y <= Mathf.Max(yMin, yMax);
            return inside ? 0 : -1;
        }
    }
}
