// The "Intro" scene, built in code as the scene file would hold it: IntroManager with the intro
// video (a 45 s clip drawn into a render texture), the narration texts, the skip prompt and gauge.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Player
{
    public static class IntroScene
    {
        public static void Build()
        {
            Make.Object<Camera>("Main Camera").tag = "MainCamera";
            Canvas canvas = Make.Canvas();
            IntroManager intro = Make.Object<IntroManager>("IntroManager");
            intro.video = Make.Object<VideoPlayer>("Video");
            intro.video.clip = new VideoClip("Intro", 45);
            intro.video.targetTexture = new RenderTexture(1920, 1080, 0, RenderTextureFormat.ARGB32);
            intro.Title = Make.Text("Title", canvas.transform);
            intro.Text = Make.Text("Text", canvas.transform);
            intro.PressGameObject = Make.Ui("Skip", canvas.transform);
            intro.Press = Make.Text("Key", intro.PressGameObject.transform);
            intro.loadingFill = Make.Ui<Image>("Gauge", intro.PressGameObject.transform);
            intro.loadingFill.type = Image.Type.Filled;
            intro.PressGameObject.SetActive(false);
        }
    }
}
