/*
 * Fills the end-of-game score panel from ScoreManager and the elapsed-time counter, and hands the
 * player off to external pages and back to the menu. RefreshScore runs once at Start and can be
 * re-run from an editor button. The share action packs the same figures into one string and
 * encrypts it with ScoreManager before passing it as a query parameter.
 */
using System;
using System.Collections.Generic;
using TMPro;
using EasyButtons;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_ScorePannel : MonoBehaviour
{
    public TMP_Text GameTime;
    public TMP_Text SurvivalScore;
    public TMP_Text StationScore;
    public TMP_Text RessourcesScore;
    public TMP_Text ExplorationScore;
    public TMP_Text FinalScore;
    public TMP_Text ChangeMultiplierScore;
    public List<Image> DifficultySkulls;

    private void Start()
    {
        RefreshScore();
    }

    [Button]
    public void RefreshScore()
    {
        var score = ScoreManager.Access;
        var time = TimeSpan.FromSeconds(UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value);
        // Elapsed seconds become hours, minutes and seconds. For example, 3725 s shows as "1h 02m
        // 05s".
        GameTime.text = string.Format("{0:D1}h {1:D2}m {2:D2}s", time.Hours, time.Minutes, time.Seconds);
        // F0 rounds every score to a whole number.
        SurvivalScore.text = string.Format("{0:F0}", score.SurvieScore);
        StationScore.text = string.Format("{0:F0}", score.ConstructionScore);
        RessourcesScore.text = string.Format("{0:F0}", score.RessourceScore);
        ExplorationScore.text = string.Format("{0:F0}", score.ExplorationScore);
        FinalScore.text = string.Format("{0:F0}", score.GeneralScore);
        // The multiplier is written with one decimal, e.g. "x2.0". Exactly 2 shows two skulls,
        // exactly 3 shows three, and any other value shows one.
        ChangeMultiplierScore.text = string.Format("x{0:F1}", score.DifficultyMultiplicator.Value);
        if (score.DifficultyMultiplicator.Value == 2)
            ActiveSkull(2);
        else if (score.DifficultyMultiplicator.Value == 3)
            ActiveSkull(3);
        else
            ActiveSkull(1);
    }

    [Button]
    public void ActiveSkull(int number)
    {
        // The first `number` skulls are shown and the rest are hidden. A number larger than the
        // list simply shows them all.
        for (int i = 0; i < DifficultySkulls.Count; i++)
        {
            DifficultySkulls[i].gameObject.SetActive(i < number);
        }
    }

    public void OpenKKBB()
    {
        // French players get the French project page. Every other language gets the English page.
        if (JsonManager.Access.settingsData.game.language == SettingsData.Language.FR)
            Application.OpenURL("https://www.kisskissbankbank.com/fr/projects/mimeria/");
        else
            Application.OpenURL("https://www.kisskissbankbank.com/en/projects/mimeria/");
    }
    public void OpenSteam()
    {
        Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/MimeRia_surviving_desolation/");
    }
    public void OpenShareMedia()
    {
        var score = ScoreManager.Access;
        var time = TimeSpan.FromSeconds(UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value);
        string language = JsonManager.Access.settingsData.game.language.ToString();
        // Dash-separated fields in a fixed order: hours, minutes, seconds, survival, construction,
        // resources, exploration, multiplier (one decimal), final score, language name. A 1 h 2 m
        // 5 s game begins "1-02-05-".
        string share = string.Format("{0:D1}-{1:D2}-{2:D2}-{3:F0}-{4:F0}-{5:F0}-{6:F0}-{7:F1}-{8:F0}-{9}", time.Hours, time.Minutes, time.Seconds, score.SurvieScore, score.ConstructionScore, score.RessourceScore, score.ExplorationScore, score.DifficultyMultiplicator.Value, score.GeneralScore, language);
        Application.OpenURL("http://score-share.example/share/share.php?s=" + score.EncryptString(share));
    }
    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/example");
    }

    public void GoToMainMenu()
    {
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
    }
}
