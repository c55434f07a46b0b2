// Stand-in for Unity's UnityEngine.Material, Shader and UnityEngine.Rendering.CompareFunction: a
// material keeps its shader and the values set on its properties (colors, floats, ints, vectors,
// textures) by property name; nothing renders.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Known = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        // Every shader name answers with the same Shader object.
        public static Shader Find(string name)
        {
            // Any name gets a Shader here, even one that no shader has. Unity's Shader.Find
            // returns null for a shader it cannot find.
            if (!Known.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                Known[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        // A blank placeholder (as loaded for missing art).
        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return _properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public bool doubleSidedGI { get; set; }

        public Vector2 mainTextureScale
        {
            get { return _properties.TryGetValue("_MainTex_ST_scale", out object v) ? (Vector2)v : new Vector2(1f, 1f); }
            set { _properties["_MainTex_ST_scale"] = value; }
        }

        public Vector2 mainTextureOffset
        {
            get { return _properties.TryGetValue("_MainTex_ST_offset", out object v) ? (Vector2)v : Vector2.zero; }
            set { _properties["_MainTex_ST_offset"] = value; }
        }
        public float GetFloat(string name) { return _properties.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { _properties[name] = (float)value; }
        public void SetVector(string name, Vector4 value) { _properties[name] = value; }
        public void SetTexture(string name, Texture value) { _properties[name] = value; }
        public Texture GetTexture(string name) { return _properties.TryGetValue(name, out object v) ? v as Texture : null; }
    }
}
