/*
 * Builds the end-of-game screen. Initialize picks the victory or defeat background and title,
 * spawns one portrait per character from CharacterManager, then fills Content with score rows from
 * ScoreManager. Next returns to the main menu scene. The order of the Instantiate calls sets the
 * sibling order of the rows.
 */
using MimeRia;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndPannel : MonoBehaviour
{
    public Image Background;

    public Transform PortraitContent;

    public Sprite BackgroundVictory;
    public Sprite BackgroundDefeat;

    public Transform Content;
    public GameObject ScoreName;
    public GameObject ScoreValue;
    public GameObject ScoreNameFinal;
    public GameObject ScoreValueFinal;
    public GameObject Separator;

    public TMP_Text TitleText;

    public GameObject PortraitPrefab;

    public void Next()
    {
        SceneManager.LoadScene("Main menu");
    }

    public void Initialize(bool loose)
    {
        // When loose is true, the defeat sprite and PANNEL_END_LOOSE text are used; when false,
        // the victory ones.
        Background.sprite = loose ? BackgroundDefeat : BackgroundVictory;
        TitleText.text = loose ? LocalizationManager.Access.GetLocalizedText("MainUI", "PANNEL_END_LOOSE") : LocalizationManager.Access.GetLocalizedText("MainUI", "PANNEL_END_WIN");

        ControllerChar character;
        GameObject g;
        
        for (int i = 0; i < CharacterManager.Access.GetAllChar().Count; i++)
        {
            character = CharacterManager.Access.GetAllChar()[i];
            g = Instantiate(PortraitPrefab, PortraitContent);
            g.GetComponent<EndGamePortrait>().Inititialize(character);
        }

        var score = ScoreManager.Access;

        // Four name/value rows, each followed by a Separator, come before the final row, which
        // uses its own prefabs.
        g = Instantiate(ScoreName, Content);
        g.GetComponent<TMP_Text>().text = LocalizationManager.Translate("MainUI", "SCORE_SURVIVAL");

        g = Instantiate(ScoreValue, Content);
        // F0 rounds to a whole number and a literal plus sign is put in front, so 12.6 shows as
        // "+13"; the final score has no sign.
        g.GetComponent<TMP_Text>().text = string.Format("+{0:F0}", score.SurvieScore);

        g = Instantiate(Separator, Content);

        g = Instantiate(ScoreName, Content);
        g.GetComponent<TMP_Text>().text = LocalizationManager.Translate("MainUI", "SCORE_STATION");

        g = Instantiate(ScoreValue, Content);
        g.GetComponent<TMP_Text>().text = string.Format("+{0:F0}", score.ConstructionScore);

        g = Instantiate(Separator, Content);

        g = Instantiate(ScoreName, Content);
        g.GetComponent<TMP_Text>().text = LocalizationManager.Translate("MainUI", "SCORE_RESSOURCES");

        g = Instantiate(ScoreValue, Content);
        g.GetComponent<TMP_Text>().text = string.Format("+{0:F0}", score.RessourceScore);

        g = Instantiate(Separator, Content);

        g = Instantiate(ScoreName, Content);
        g.GetComponent<TMP_Text>().text = LocalizationManager.Translate("MainUI", "SCORE_EXPLORATION");

        g = Instantiate(ScoreValue, Content);
        g.GetComponent<TMP_Text>().text = string.Format("+{0:F0}", score.ExplorationScore);


        g = Instantiate(Separator, Content);

        g = Instantiate(ScoreNameFinal, Content);
        g.GetComponent<TMP_Text>().text = LocalizationManager.Translate("MainUI", "SCORE_FINAL_SCORE");

        g = Instantiate(ScoreValueFinal, Content);
        g.GetComponent<TMP_Text>().text = string.Format("{0:F0}", score.GeneralScore);

        // Forces a canvas update so the layout reflects the freshly spawned rows at once.
        Canvas.ForceUpdateCanvases();
    }



}
