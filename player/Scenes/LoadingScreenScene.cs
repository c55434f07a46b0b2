// The "LoadingScreen" scene, built in code as the scene file would hold it.
namespace Player
{
    public static class LoadingScreenScene
    {
        public static void Build()
        {
        }
    }
}
