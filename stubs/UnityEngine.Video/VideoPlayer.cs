// Stand-in for Unity's UnityEngine.Video.VideoPlayer: plays its clip over the frames. While it
// plays, time advances by the frame's real (unscaled) duration, as the player's default
// free-running time reference does; at the clip's end it stops and raises loopPointReached.
// frame is -1 until playback starts; disabling the component stops it, as in Unity. Nothing is
// decoded, so targetTexture only keeps its value.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private VideoClip _clip;

        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                isPlaying = false;
                time = 0;
                frame = -1;
            }
        }

        public RenderTexture targetTexture { get; set; }

        public bool isPlaying { get; private set; }

        public double time { get; private set; }

        public long frame { get; private set; } = -1;

        public double length
        {
            get { return _clip != null ? _clip.length : 0; }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            VideoRunner.Ensure();
            if (time >= _clip.length)
            {
                time = 0;
            }
            isPlaying = true;
            frame = (long)(time * _clip.frameRate);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        private void OnDisable()
        {
            isPlaying = false;
            time = 0;
            frame = -1;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying)
            {
                return;
            }
            time += deltaTime;
            if (time >= _clip.length)
            {
                time = _clip.length;
                isPlaying = false;
            }
            frame = System.Math.Min((long)(time * _clip.frameRate), (long)_clip.frameCount - 1);
            if (!isPlaying)
            {
                loopPointReached?.Invoke(this);
            }
        }
    }

    // A hidden object whose Update advances every playing video by the frame's duration.
    internal class VideoRunner : MonoBehaviour
    {
        private static VideoRunner _instance;

        internal static void Ensure()
        {
            if (_instance != null || Host.Deferring)
            {
                return;
            }
            GameObject go = new GameObject("[Video]");
            _instance = go.AddComponent<VideoRunner>();
            DontDestroyOnLoad(go);
        }

        private void Update()
        {
            foreach (VideoPlayer player in FindObjectsOfType<VideoPlayer>())
            {
                player.Advance(Time.unscaledDeltaTime);
            }
        }
    }
}
