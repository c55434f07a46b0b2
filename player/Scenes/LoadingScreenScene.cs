// The "LoadingScreen" scene, built in code as the scene file would hold it: SceneLoading with its
// tip text, the tips it picks from, and the "press any key" prompt.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace Player
{
    public static class LoadingScreenScene
    {
        public static void Build()
        {
            Make.Object<Camera>("Main Camera").tag = "MainCamera";
            Canvas canvas = Make.Canvas();
            SceneLoading loading = Make.Object<SceneLoading>("SceneLoading");
            loading.Tooltip = Make.Text("Tip", canvas.transform);
            loading.PressToContinue = Make.Text("PressAnyKey", canvas.transform, LocalizationManager.Translate("MainUI", "LOADING_PRESS_ANY_KEY"));
            loading.TooltipsBDD = new List<LocalizedString>
            {
                new LocalizedString("MainUI", "LOADING_TIP_1"),
                new LocalizedString("MainUI", "LOADING_TIP_2"),
                new LocalizedString("MainUI", "LOADING_TIP_3"),
            };
        }
    }
}
