// The "Credits" scene, built in code as the scene file would hold it.
namespace Player
{
    public static class CreditsScene
    {
        public static void Build()
        {
        }
    }
}
