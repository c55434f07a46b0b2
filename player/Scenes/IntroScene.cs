// The "Intro" scene, built in code as the scene file would hold it.
namespace Player
{
    public static class IntroScene
    {
        public static void Build()
        {
        }
    }
}
