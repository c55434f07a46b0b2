// Stand-in for Unity's UnityEngine.Input (the old input manager): the mouse position and the keys
// come from the host (the player's `point` and `key` commands).
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => Host.MousePosition;

        // True in the frame in which any key or button is pressed.
        public static bool anyKeyDown => Host.AnyHeld;
    }
}
