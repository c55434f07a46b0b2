// Stand-in for Unity's UnityEngine.ColorUtility: colors as HTML hex strings.
using System;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            return Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a);
        }

        private static string Hex(float channel)
        {
            return Math.Clamp((int)Math.Round(channel * 255f), 0, 255).ToString("X2");
        }
    }
}
