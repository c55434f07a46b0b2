/*
 * Covers the screen with an image at scene start, then fades it away. For a new game it also holds
 * the game paused and the HUD hidden until the fade is done.
 */
using DG.Tweening;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.UI;

public class StartBackgroundFade : MonoBehaviour
{
    void Start()
    {
        // The image is enabled in code, so the cover shows even if it was disabled in the scene.
        GetComponent<Image>().enabled = true;
        if (DataManager.Access.IsNewGame)
        {
            ClockController.Access.PauseGame();
            UtilityClass.OpenUIwithCrossFade(PannelManager.Access.HUD, false, 0);
        }
        // Holds for 6 s, then fades to transparent over 2 s. SetUpdate(true) makes this run on
        // unscaled time, so it still advances while PauseGame above has stopped the game.
        DOTween.Sequence()
            .AppendInterval(6)
            .Append(GetComponent<Image>().DOFade(0, 2).SetEase(Ease.InQuart))
            .SetUpdate(true)
            .SetAutoKill(true)
            .OnComplete(() =>
             {
                 if (DataManager.Access.IsNewGame)
                 {
                     // The game resumes at normal speed once the cover is gone. The HUD then
                     // appears 3 s later with a 5 s cross-fade.
                     ClockController.Access.SetGameSpeed(1);
                     StartCoroutine(WaitForHUD());
                 }
             })
            .Play();
    }

    System.Collections.IEnumerator WaitForHUD()
    {
        yield return new WaitForSeconds(3);
        UtilityClass.OpenUIwithCrossFade(PannelManager.Access.HUD, true, 5);
    }

}
