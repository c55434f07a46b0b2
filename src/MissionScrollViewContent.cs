/*
 * Drives one mission entry in a scroll list. Initialize must run first, because every other method
 * reads the stored panel, quest and mission. Clicking the entry rebuilds the shared
 * VictoryConditionsPanel with that mission's title, text and goals, and records the entry as the
 * quest list's selection. Hover and UpdateHighlight fire the color events, so the selected entry
 * keeps its enter colors after the pointer leaves.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionScrollViewContent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Serializable]
    public class ColorEvent
    {
        public UnityEvent<Color> Event;
        public Color Color = Color.white;
    }

    public Image CheckMark;
    public Image CheckBox;
    public TextMeshProUGUI Text;
    public List<ColorEvent> PointerEnter;
    public List<ColorEvent> PointerExit;

    private QuestManager.Mission Mission;
    private VictoryConditionsPanel Panel;
    private QuestScrollViewContent Quest;

    public void Initialize(VictoryConditionsPanel panel, QuestScrollViewContent quest, QuestManager.Mission mission)
    {
        Quest = quest;
        Panel = panel;
        Mission = mission;

        Text.text = mission.Title;
        if (mission.IsComplete)
        {
            // Drops the second enter/exit color event so the hover events no longer touch what the
            // green styling sets; each list needs at least two entries, or this throws.
            PointerEnter.RemoveAt(1);
            PointerExit.RemoveAt(1);

            Text.color = Color.green;
            CheckBox.color = Color.green;
            CheckMark.color = Color.green;
            CheckMark.gameObject.SetActive(true);
        }
    }
    public void UpdatePanel()
    {
        Panel.Clear();
        Panel.AddTitle(Mission.Title, false);
        Panel.AddMissionDescSpace(5f);
        Panel.AddMissionText(Mission.Text);
        Panel.AddMissionList(Mission.Goals);
        Panel.Refresh();

        // Line layout is deferred through InstructionWithDelay until after Refresh has rebuilt the
        // panel.
        this.InstructionWithDelay(1, () => Panel.UpdateLines());
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        UpdatePanel();
        // Selection is recorded before UpdateContents, so the panel update sees this entry as
        // selected.
        Quest.SelectedContent = this;
        Panel.UpdateContents();
    }

    public void UpdateHighlight()
    {
        // Applies the enter colors, then reverts with the exit colors unless this entry is
        // selected, so only the selected entry stays highlighted.
        PointerEnter.ForEach(x => x.Event.Invoke(x.Color));
        if (Quest.SelectedContent != this) PointerExit.ForEach(x => x.Event.Invoke(x.Color));
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Mission.IsComplete)
            PointerEnter.ForEach(x => x.Event.Invoke(x.Color));
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the selected entry keeps its highlight; complete missions ignore hover in both
        // directions.
        if (Quest.SelectedContent != this && !Mission.IsComplete)
            PointerExit.ForEach(x => x.Event.Invoke(x.Color));
    }
}
