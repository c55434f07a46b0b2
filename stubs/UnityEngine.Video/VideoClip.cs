// Stand-in for Unity's UnityEngine.Video.VideoClip: an imported video, here only its length and
// frame rate (the pictures are not part of the game's scripts). The constructor is the
// stand-in's way for a scene builder to make one, as importing the file would.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip(string name, double length, double frameRate = 30)
        {
            this.name = name;
            this.length = length;
            this.frameRate = frameRate;
        }

        public double length { get; }

        public double frameRate { get; }

        public ulong frameCount
        {
            get { return (ulong)System.Math.Round(length * frameRate); }
        }
    }
}
