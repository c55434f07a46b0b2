// The "Credits" scene, built in code as the scene file would hold it: the credits text that
// CreditsAnimation scrolls up from below the screen, back to "Main menu" once it passes y 0.
using UnityEngine;

namespace Player
{
    public static class CreditsScene
    {
        public static void Build()
        {
            Make.Object<Camera>("Main Camera").tag = "MainCamera";
            Canvas canvas = Make.Canvas();
            CreditsAnimation credits = Make.Object<CreditsAnimation>("CreditsAnimation");
            RectTransform text = (RectTransform)Make.Text("Credits", canvas.transform, LocalizationManager.Translate("MainUI", "CREDITS_TEXT")).transform;
            text.position = new Vector3(Screen.width / 2f, -600f, 0f);
            credits.Credits = text;
            credits.ScrollSpeed = 60f;
        }
    }
}
