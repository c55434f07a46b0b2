// The "Game" scene, built in code as the scene file would hold it.
namespace Player
{
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
