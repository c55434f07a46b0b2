/*
 * Shows one quest as a row in the left list of the victory-conditions panel, with a completion
 * gauge and one child row per mission. Initialize builds the mission rows hidden. Clicking the row
 * writes the quest's text and artwork into the panel, makes it the panel's selection and recolours
 * every row. When no other animation is running, it also collapses all mission rows and then
 * expands this quest's rows. The panel's isAnimationComplete flag is shared between all quest
 * rows, so only one expand or collapse runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuestScrollViewContent : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    #region Variables

    /// <summary>
    /// Pairs a colour with an event that is invoked with that colour, so hover and exit styling can
    /// be wired in the inspector.
    /// </summary>
    [Serializable]
    public class ColorEvent
    {
        public Color Color = Color.white;
        public UnityEvent<Color> Event;
    }

    [SerializeField] public TMPro.TextMeshProUGUI TitleText;
    [SerializeField] public Image Jauge;
    [SerializeField] public ToolTipsUISimple Tooltip;

    [SerializeField] public GameObject MissionScrollViewPrefab;

    [SerializeField] public List<ColorEvent> PointerEnter;
    [SerializeField] public List<ColorEvent> PointerExit;

    /// <summary>
    /// Set to null on every click of this quest row.
    /// </summary>
    public MissionScrollViewContent SelectedContent;
    
    /// <summary>
    /// Mission row objects created by Initialize. The panel also reads this list to collapse,
    /// destroy and re-highlight the rows.
    /// </summary>
    public List<GameObject> MissionPrefabs = new List<GameObject>();

    string Title;
    string TitleDesc;
    string MissionDesc;
    Sprite Artwork;

    List<QuestManager.Mission> MissionList;
    VictoryConditionsPanel Panel;

    Sequence sequence;
    Sequence hideSequence;
    #endregion

    #region Unity API

    /// <summary>
    /// Must run before any pointer event, because every handler reads Panel and MissionList.
    /// </summary>
    public void Initialize(VictoryConditionsPanel panel, QuestManager.Quest quest)
    {
        hideSequence = DOTween.Sequence();
        sequence = DOTween.Sequence();
        
        Panel = panel;

        Title = quest.Title;
        TitleDesc = quest.TitleDesc;
        MissionDesc = quest.MissionDesc;
        MissionList = quest.Mission;
        Artwork = quest.Artwork;
        

        // Gauge fill is the share of completed missions. For example, 3 complete out of 4 gives
        // 0.75, and the tooltip shows "75%".
        Jauge.fillAmount = MissionList.Where(m => m.IsComplete).Count() / (float)MissionList.Count;
        
        TitleText.text = Title;
        Tooltip.textValues.text = Mathf.Round(Jauge.fillAmount * 100).ToString() + "%";
        
        
        for (int i = 0; i < MissionList.Count; i++)
        {
            // Each mission row starts with its text and checkbox inactive. They stay hidden until
            // PlayAnimationTest reveals them.
            GameObject goal = Instantiate(MissionScrollViewPrefab, transform);
            MissionScrollViewContent missionSVC = goal.GetComponent<MissionScrollViewContent>();
            missionSVC.Initialize(panel, this, MissionList[i]);
            MissionPrefabs.Add(goal.gameObject);
            missionSVC.Text.gameObject.SetActive(false);
            missionSVC.CheckBox.gameObject.SetActive(false);
        }
        
        Panel.Refresh();
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        UpdatePanel();
        // Read before the selection is overwritten. This way, clicking the row that is already
        // selected refreshes the panel without replaying the animation.
        bool wasSelected = Panel.SelectedContent == this;
        Panel.SelectedContent = this;
        SelectedContent = null;
        Panel.UpdateContents();
        if (Panel.isAnimationComplete)
        {
            if (!wasSelected)
            {
                PlayAnimationTest();
            }
        }
    }

    /// <summary>
    /// Runs in two phases. First the panel appends a collapse of every mission row to hideSequence.
    /// When that finishes, this quest's rows are expanded one after another. The shared flag is
    /// cleared here and only set again once the expansion ends.
    /// </summary>
    public void PlayAnimationTest()
    {
        Panel.isAnimationComplete = false;
        hideSequence = DOTween.Sequence();
        // SetUpdate(true) makes the tween run independently of Time.timeScale, so it still plays
        // while the game is paused.
        hideSequence.SetUpdate(true);
        Panel.AnimationBeforeDelete(this, hideSequence);
        hideSequence.Play().OnComplete(() =>
        {
            sequence = DOTween.Sequence();
            sequence.SetUpdate(true);
            for (int i = 0; i < MissionPrefabs.Count; i++)
            {
                MissionScrollViewContent MS = MissionPrefabs[i].GetComponent<MissionScrollViewContent>();
                RectTransform MSRect = MissionPrefabs[i].GetComponent<RectTransform>();
                MS.Text.gameObject.SetActive(true);
                MS.CheckBox.gameObject.SetActive(true);
                // Each row grows to this row's width and a height of 40 over 0.02s, with fade-ins
                // joined to it. OnUpdate is attached to the whole sequence, so the panel layout is
                // rebuilt on every tween update.
                sequence.AppendInterval(0f).Append(MSRect.DOSizeDelta(
                    new Vector2(GetComponent<RectTransform>().sizeDelta.x, 40), 0.02f))
                    .OnUpdate(() =>
                    {
                        Panel.Refresh();
                    });
                
                sequence.Join(MS.Text.DOFade(1, 0.02f));
                sequence.Join(MS.CheckBox.DOFade(1, 0.02f));
            }
            sequence.Play().OnComplete(() =>
            {
                Panel.isAnimationComplete = true;
            });
        });
    }
    
    

    public void UpdatePanel()
    {
        Jauge.fillAmount = MissionList.Where(m => m.IsComplete).Count() / (float)MissionList.Count;
        Panel.Clear();
        Panel.AddTitle(Title, true);
        Panel.AddTitleDesc(TitleDesc);
        Panel.AddMissionDesc(MissionDesc);
        Panel.RefreshArtwork(Artwork);
        Panel.Refresh();
    }

    /// <summary>
    /// Enter colours are always applied first. Exit colours then overwrite them unless this row is
    /// selected, so the selected row keeps its hover look.
    /// </summary>
    public void UpdateHighlight()
    {
        PointerEnter.ForEach((x) => x.Event.Invoke(x.Color));
        if (Panel.SelectedContent != this)
        {
            PointerExit.ForEach((x) => x.Event.Invoke(x.Color));
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PointerEnter.ForEach((x) => x.Event.Invoke(x.Color));
    }

    /// <summary>
    /// The selected row keeps its hover colours when the pointer leaves.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (Panel.SelectedContent != this)
        {
            PointerExit.ForEach((x) => x.Event.Invoke(x.Color));
        }
    }
    #endregion
}
