/*
 * Runs the victory-conditions panel. The left side lists quests, and the right side shows the
 * selected quest's title, descriptions, artwork and goals. Start creates one
 * QuestScrollViewContent per quest from QuestManager, selects the first one and fills the details.
 * Each Add method instantiates a piece of the detail view and records it in Prefabs, and Clear
 * destroys everything recorded there. Refresh forces an immediate layout rebuild; it is called
 * after structural changes and on every update of the row tweens. isAnimationComplete is shared
 * with the quest rows so their expand and collapse animations do not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class VictoryConditionsPanel : MonoBehaviour
{
    #region Variables

    [SerializeField] public Button CloseButton;

    [SerializeField] public TextMeshProUGUI ArtworkText;
    [SerializeField] public Image ArtWork;


    [SerializeField] public Transform LeftContent;
    [SerializeField] public Transform TitleTransform;
    [SerializeField] public Transform MissionDescTransform;
    [SerializeField] public Transform GoalsTransform;

    [SerializeField] public GameObject QuestScrollViewPrefab;
    [SerializeField] public GameObject TitlePrefab;
    [SerializeField] public GameObject TitleDescPrefab;
    [SerializeField] public GameObject MissionDescPrefab;
    [SerializeField] public GameObject GoalPrefab;
    [SerializeField] public GameObject FinalGoalPrefab; 
    [SerializeField] public GameObject MissionTextPrefab; 
    /// <summary>
    /// Contents holds one entry per quest row, in quest order. Prefabs holds every detail object
    /// added since the last Clear.
    /// </summary>
    List<QuestScrollViewContent> Contents = new List<QuestScrollViewContent>();
    List<GameObject> Prefabs = new List<GameObject>();
    public QuestScrollViewContent SelectedContent;
    
    
    /// <summary>
    /// Cleared by a quest row when its animation starts, and set again when its expansion finishes.
    /// </summary>
    [HideInInspector]
    public bool isAnimationComplete = true;
    #endregion

    #region Unity API

    void OnClickClose()
    {
        Singleton<PannelManager>.Access.CloseCurrentPannel(false, true, null);
    }

    /// <summary>
    /// When isMain is true, the title is also copied onto the artwork caption.
    /// </summary>
    public void AddTitle(string text, bool isMain = false)
    {
        GameObject GO = Instantiate(TitlePrefab, TitleTransform);
        GO.GetComponent<TextMeshProUGUI>().text = text;
        if (isMain) ArtworkText.text = text;
        Prefabs.Add(GO);
    }
    
    public void AddTitleDesc(string text)
    {
        GameObject GO = Instantiate(TitleDescPrefab, TitleTransform);
        GO.GetComponent<TextMeshProUGUI>().text = text;
        Prefabs.Add(GO);
    }
    
    public void AddMissionDesc(string text)
    {
        GameObject GO = Instantiate(MissionDescPrefab, MissionDescTransform);
        GO.GetComponent<TextMeshProUGUI>().text = text;
        Prefabs.Add(GO);
    }
    
    public void AddMissionText(string text)
    {
        GameObject GO = Instantiate(MissionTextPrefab, MissionDescTransform);
        GO.GetComponent<TextMeshProUGUI>().text = text;
        Prefabs.Add(GO);
    }
    
    /// <summary>
    /// Adds an empty RectTransform of the given height as vertical spacing under the mission
    /// description.
    /// </summary>
    public void AddMissionDescSpace(float space)
    {
        GameObject g = new GameObject("space", typeof(RectTransform));
        g.transform.SetParent(MissionDescTransform);
        g.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, space);
        Prefabs.Add(g);
    }
    
    /// <summary>
    /// Same as the description spacer, but placed among the goals.
    /// </summary>
    public void AddMissionsSpace(float space)
    {
        GameObject g = new GameObject("space", typeof(RectTransform));
        g.transform.SetParent(GoalsTransform);
        g.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, space);
        Prefabs.Add(g);
    }
    

    /// <summary>
    /// goals must hold at least one entry, because the last one is always rendered separately with
    /// FinalGoalPrefab.
    /// </summary>
    public void AddMissionList(List<QuestManager.Goal> goals)
    {
        for (int i = 0; i < goals.Count -1; i++)
        {
            GameObject GO = Instantiate(GoalPrefab, GoalsTransform);
            Refresh();
            GoalPrefab goal = GO.GetComponent<GoalPrefab>();
            if (goals[i].Style == QuestManager.Goal.STYLE.Fraction)
            {
                // Fraction goals read "Text progress/count" in the goal colour. For example,
                // progress 2 and count 5 gives "Text 2/5" with the 2 wrapped in red. Progress at
                // or above the count is shown uncoloured, and an unavailable goal shows 0.
                goal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[i].GetColor()) + ">" + goals[i].Text + " " + (goals[i].Available.Invoke() ? (goals[i].Progress.Invoke() < goals[i].Count ? (object)("<Color=\"red\">" + goals[i].Progress.Invoke() + "</Color>") : goals[i].Progress.Invoke()) : "0") + "/" + goals[i].Count + "</Color>");
            }
            else if(goals[i].Style == QuestManager.Goal.STYLE.Percentage)
            {
                // Percentage goals show the rounded progress followed by %, or 0 when the goal is
                // unavailable.
                goal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[i].GetColor()) + ">" + goals[i].Text + " " + (goals[i].Available.Invoke() ? (object)Mathf.Round(goals[i].Progress.Invoke()) : "0") + "%</Color>");
            }
            else
            {
                goal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[i].GetColor()) + ">" + goals[i].Text + "</Color>");
            }
            goal.ChangeColor(goals[i].GetColor());
            Prefabs.Add(GO);
            goal.ToggleCheckMark(goals[i].IsComplete);
        }
        GameObject GOFinal = Instantiate(FinalGoalPrefab, GoalsTransform);
        GoalPrefab goalFinal = GOFinal.GetComponent<GoalPrefab>();
        // Same formatting rules as the loop above, applied to the final goal.
        if (goals[goals.Count -1].Style == QuestManager.Goal.STYLE.Fraction)
        {
            goalFinal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[goals.Count - 1].GetColor()) + ">" + goals[goals.Count - 1].Text + " " + (goals[goals.Count - 1].Available.Invoke() ? (goals[goals.Count - 1].Progress.Invoke() < goals[goals.Count - 1].Count ? (object)("<Color=\"red\">" + goals[goals.Count - 1].Progress.Invoke() + "</Color>") : goals[goals.Count - 1].Progress.Invoke()) : "0") + "/" + goals[goals.Count - 1].Count + "</Color>");
        }
        else if(goals[goals.Count -1].Style == QuestManager.Goal.STYLE.Percentage)
        {
            goalFinal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[goals.Count - 1].GetColor()) + ">" + goals[goals.Count - 1].Text + " " + (goals[goals.Count - 1].Available.Invoke() ? (object)Mathf.Round(goals[goals.Count - 1].Progress.Invoke()) : "0") + "%</Color>");
        }
        else
        {
            goalFinal.ChangeText("<Color=#" + ColorUtility.ToHtmlStringRGBA(goals[goals.Count - 1].GetColor()) + ">" + goals[goals.Count - 1].Text + "</Color>");
        }
        goalFinal.ChangeColor(goals[goals.Count - 1].GetColor());
        Prefabs.Add(GOFinal);
        goalFinal.ToggleCheckMark(goals[goals.Count - 1].IsComplete);
    }
    

    /// <summary>
    /// Sizes the vertical connector under each goal. Every goal before the second-to-last gets a
    /// border spanning from its checkbox to the next goal's checkbox, and the second-to-last goal's
    /// border is hidden. At least two goal objects are needed, because the last border is measured
    /// against the second-to-last checkbox.
    /// </summary>
    public void UpdateLines()
    {
        List<GoalPrefab> goalPrefabs = Prefabs.Select(p => p.GetComponent<GoalPrefab>()).ToList();
        goalPrefabs.RemoveAll(p => p == null);
        for (int i = 0; i < goalPrefabs.Count -1; i++)
        {
            if (i + 1 < goalPrefabs.Count - 1 && i >= 0)
            {
                goalPrefabs[i].BorderImage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, goalPrefabs[i+1].CheckBox.rect.yMax - goalPrefabs[i].CheckBox.rect.yMin);
            }
            else
            {
                goalPrefabs[i].BorderImage.gameObject.SetActive(false);
            }
        }
        
        // The last border gets 41 units of padding, or 31 when its text is shorter than 22 units.
        float padding = 41;
        if (goalPrefabs[goalPrefabs.Count-1].Text.rectTransform.rect.height < 22)
        {
            padding -= 10;
        }
        goalPrefabs[goalPrefabs.Count-1].BorderImage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, padding + (goalPrefabs[goalPrefabs.Count - 2].CheckBox.rect.yMax - goalPrefabs[goalPrefabs.Count-1].BorderImage.GetComponent<RectTransform>().rect.yMin));
    }

    public void RefreshArtwork(Sprite artwork)
    {
        ArtWork.sprite = artwork;
    }

    /// <summary>
    /// Returns false as soon as any goal of any mission before the last is incomplete. The last
    /// mission is not checked.
    /// </summary>
    bool CanDoFinalGoal(List<QuestManager.Mission> Mission)
    {
        for(int i = 0; i < Mission.Count -1; i++)
        {
            for(int j = 0; j < Mission[i].Goals.Count; j++)
            {
                if (!Mission[i].Goals[j].IsComplete) return false;
            }
        }
        return true;
    }

    public void Refresh()
    {
        // The panel is deactivated while rebuilding and then reactivated. Every LayoutGroup,
        // including inactive ones, is rebuilt twice in each of two passes, four times in total.
        gameObject.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            LayoutGroup[] layoutGroups = GetComponentsInChildren<LayoutGroup>(true);
            foreach(LayoutGroup layoutG in layoutGroups)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutG.GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutG.GetComponent<RectTransform>());
            }
        }
        gameObject.SetActive(true);
    }

    public void Clear()
    {
        // Destroys every detail object added since the last clear. Quest rows and their mission
        // rows are not touched.
        Prefabs.ForEach((p) => Destroy(p));
        Prefabs.Clear();
    }

    private void Update()
    {
        // The close-panel input action closes the front panel on the frame it triggers.
        if (Singleton<InputManager>.Access.InputControls.Game.CloseCurrentPannel.triggered)
        {
            Singleton<PannelManager>.Access.CloseCurrentFrontPannel(true, true, null);
        }
    }

    protected void Start()
    {
        CloseButton.onClick.AddListener(OnClickClose);
        Singleton<QuestManager>.Access.Quests.ForEach((q) =>
        {
            QuestScrollViewContent q_scrollview = Instantiate(QuestScrollViewPrefab, LeftContent).GetComponent<QuestScrollViewContent>();
            q_scrollview.Initialize(this, q);
            Contents.Add(q_scrollview);
        });
        // At least one quest is required here. The first quest starts selected and expanded, and
        // the highlight is applied to every row.
        SelectedContent = Contents[0];
        SelectedContent.PlayAnimationTest();
        SelectedContent.UpdatePanel();
        UpdateContents();
    }

    /// <summary>
    /// Appends to the given sequence a 0.01s collapse of every mission row of every quest, each
    /// with its fades joined. The callbacks that deactivate the text and checkbox are prepended, so
    /// they fire at the start of the sequence. The layout is rebuilt on every update of the
    /// sequence.
    /// </summary>
    public void AnimationBeforeDelete(QuestScrollViewContent except, Sequence sequence)
    {
        for (int i = 0; i < Contents.Count; i++)
        {
            for (int j = 0; j < Contents[i].MissionPrefabs.Count; j++)
            {
                GameObject GO = Contents[i].MissionPrefabs[j];
                MissionScrollViewContent content = GO.GetComponent<MissionScrollViewContent>();
                RectTransform GORect = GO.GetComponent<RectTransform>();
                        
                
                sequence.AppendInterval(0f).Append(GORect.DOSizeDelta(
                        new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0), 0.01f))
                    .OnUpdate(() =>
                    {
                        Refresh();
                    });
                sequence.Join(content.Text.DOFade(0,0.01f));
                sequence.Join(content.CheckBox.DOFade(0,0.01f));
                sequence.PrependInterval(0f).PrependCallback(() =>
                {
                    content.Text.gameObject.SetActive(false);
                    content.CheckBox.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// Destroys the mission rows of every quest and empties each list. The quest rows themselves
    /// remain.
    /// </summary>
    public void DeleteAllContents()
    {
        Contents.ForEach((c) =>
        {
            c.MissionPrefabs.ForEach((m) =>
            {
                Destroy(m);
            });
            c.MissionPrefabs.Clear();
        });
    }

    /// <summary>
    /// Called after the selection changes so that every quest row and mission row reapplies its
    /// selected or unselected colours.
    /// </summary>
    public void UpdateContents()
    {
        Contents.ForEach(c =>
        {
            c.UpdateHighlight();
            c.MissionPrefabs.ForEach((m) =>
            {
                m.GetComponent<MissionScrollViewContent>().UpdateHighlight();
            });
        });
    }
        

    protected void OnDestroy()
    {
        // Removes the close listener that Start added.
        CloseButton.onClick.RemoveListener(OnClickClose);
    }
    #endregion
}
