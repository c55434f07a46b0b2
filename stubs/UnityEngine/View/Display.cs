// Stand-in for Unity's UnityEngine.Display: the one monitor, 1920x1080.
namespace UnityEngine
{
    public class Display
    {
        public static Display main { get; } = new Display();

        public int systemWidth => 1920;

        public int systemHeight => 1080;
    }
}
