// Stand-in for TextMeshPro's TMPro.TMP_FontAsset: a font asset, only named (no glyphs headless).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
