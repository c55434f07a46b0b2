// The "Main menu" scene, built in code as the scene file would hold it.
namespace Player
{
    public static class MainMenuScene
    {
        public static void Build()
        {
        }
    }
}
