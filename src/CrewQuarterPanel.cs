/*
 * Runs the crew quarter window as a singleton with one tab per Buttons entry. Start creates a tab
 * from ScrollViewContentPrefab for each entry and stores it in that entry's Go. It then selects
 * the tab matching ActivePanel and shows only that entry's Contents. The tabs change
 * SelectedContent and call RefreshContent. SelectedChar is shared state that the bio, skill and
 * navigation views read. The close button and the close input both close the current panel through
 * PannelManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

using MimeRia.Character;
public class CrewQuarterPanel : Singleton<CrewQuarterPanel>
{
	/// <summary>
	/// Pairs one tab with its title and the content objects that tab reveals. Go is filled in at
	/// Start and is not meant to be assigned by hand.
	/// </summary>
	[Serializable]
	public class ContentInfos
	{
		public GameObject Go;
		public LocalizedString Title;
		public List<GameObject> Contents;
	}

	/// <summary>
	/// Used as an index into Buttons, so Buttons must list entries in this order: Stats first (0),
	/// Bio second (1), Equipment third (2).
	/// </summary>
	public enum Panel
	{
		Stats,
		Bio,
		Equipment,
	}
	public Button CloseButton;
	public Transform ButtonsParent;
	public GameObject SelectedContent;
	public GameObject ScrollViewContentPrefab;
	public List<ContentInfos> Buttons;

	public ControllerChar SelectedChar;


	/// <summary>
	/// Greyed, half-transparent tint for portraits of characters who are not alive.
	/// NavigationSkillPanelManager uses it.
	/// </summary>
	public Color DeadColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);

	Panel ActivePanel;

	public void OnNewCharacterSelection(ControllerChar controller,bool isSame)
	{
		SelectedChar = CharacterManager.Access.GetSelectedCharacter();
	}

	void OnClickClose()
	{
		Singleton<PannelManager>.Access.CloseCurrentPannel();
	}

    /// <summary>
    /// Each entry's content objects become active only when that entry's tab is SelectedContent,
    /// and all others are deactivated. With three entries and the Bio tab selected, only
    /// Buttons[1].Contents stay visible.
    /// </summary>
    public void RefreshContent()
    {
        Buttons.ForEach(b =>
        {

            b.Contents.ForEach(c =>
            {
                if (b.Go == SelectedContent)
                {
                    c.SetActive(true);
                }
                else
                {
                    c.SetActive(false);
                }
            });
        });
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
		CharacterManager.Access.OnNewCharacterSelection -= OnNewCharacterSelection;
        CloseButton.onClick.RemoveListener(OnClickClose);
    }

    /// <summary>
    /// Has an effect on the opening tab only when called before Start, because Start reads
    /// ActivePanel once to pick SelectedContent.
    /// </summary>
    public void Init(ControllerChar controller, Panel activePanel = Panel.Stats)
	{
		SelectedChar = controller;
		ActivePanel = activePanel;
	}

    // Start is called before the first frame update
    protected override void Start()
	{
		base.Start();
		CloseButton.onClick.AddListener(OnClickClose);
        Buttons.ForEach(b =>
        {
            b.Go = Instantiate(ScrollViewContentPrefab, ButtonsParent);
            b.Go.GetComponent<CrewQuarterScollViewContent>().Initialize(this, b);
        });

        // Throws if Buttons has fewer entries than the chosen enum value needs. For example,
        // Equipment needs at least three entries.
        SelectedContent = Buttons[(int)ActivePanel].Go;
        RefreshContent();

		CharacterManager.Access.OnNewCharacterSelection += OnNewCharacterSelection;
    }

    private void Update()
    {
        if (Singleton<InputManager>.Access.InputControls.Game.CloseCurrentPannel.triggered)
        {
            Singleton<PannelManager>.Access.CloseCurrentPannel();
        }
    }

}
