// Stand-in for Unity's UnityEngine.Sprite: a named region of a texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // A blank placeholder (as loaded for missing art).
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
        }
    }
}
