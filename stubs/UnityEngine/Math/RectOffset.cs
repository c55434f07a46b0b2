// Stand-in for Unity's UnityEngine.RectOffset: left, right, top and bottom offsets (layout padding).
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        public int left { get; set; }
        public int right { get; set; }
    }
}
