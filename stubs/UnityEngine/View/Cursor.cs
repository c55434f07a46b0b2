// Stand-in for Unity's UnityEngine.Cursor, CursorLockMode and CursorMode: the mouse cursor's
// visibility, lock state and image, kept as the game sets them.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        // The image set by the last SetCursor (null: the system cursor).
        internal static Texture2D Image { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Image = texture;
        }
    }
}
