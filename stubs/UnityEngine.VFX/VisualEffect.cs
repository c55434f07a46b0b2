// Stand-in for Unity's VFX Graph component UnityEngine.VFX.VisualEffect and its asset type
// VisualEffectAsset. There is no particle simulation here: the component keeps the asset, the
// play rate and every exposed property set on it, and records whether it was last played or
// stopped (Playing is the stand-in's own read-out of that).
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object
    {
    }

    public class VisualEffect : Behaviour
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public VisualEffectAsset visualEffectAsset { get; set; }

        public float playRate { get; set; } = 1f;

        public bool Playing { get; private set; }

        public void Play()
        {
            Playing = true;
        }

        public void Stop()
        {
            Playing = false;
        }

        public void SetFloat(string name, float f)
        {
            _properties[name] = f;
        }

        public float GetFloat(string name)
        {
            return _properties.TryGetValue(name, out object value) ? (float)value : 0f;
        }

        public void SetInt(string name, int i)
        {
            _properties[name] = i;
        }

        public void SetTexture(string name, Texture t)
        {
            _properties[name] = t;
        }

        public Texture GetTexture(string name)
        {
            return _properties.TryGetValue(name, out object value) ? (Texture)value : null;
        }

        public void SetVector4(string name, Vector4 v)
        {
            _properties[name] = v;
        }
    }
}
