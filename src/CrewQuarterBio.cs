/*
 * Fills a crew member's biography card with the character held in CrewQuarterPanel.SelectedChar.
 * Portrait and flag sprites come from the character's RefCharDesign, and the text fields come from
 * its CharacterStats and RefCharDesign. RefreshBio rebuilds everything each time: on enable, on
 * start and whenever CharacterManager raises OnNewCharacterSelection. Start subscribes to that
 * event and OnDestroy unsubscribes.
 */
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrewQuarterBio : MonoBehaviour
{
	public Image Portrait;

	public Image Flag;

	public TextMeshProUGUI AgeText;

	public TextMeshProUGUI RankText;
	public TextMeshProUGUI CountryText;
	public TextMeshProUGUI HeightText;
	public TextMeshProUGUI WeightText;
	public TextMeshProUGUI FirstName;
	public TextMeshProUGUI LastName;

	public TextMeshProUGUI ClassText;
	public TextMeshProUGUI RoleText;

	public TextMeshProUGUI SpecialityText;

	public TextMeshProUGUI BackgroundText;
	public TextMeshProUGUI FlightTimeText;

	public TextMeshProUGUI CrewIDText;

	public TextMeshProUGUI BioStoryTitle;
	public TextMeshProUGUI BioStoryText;

	public ControllerChar controller;


	/// <summary>
	/// On the first activation Unity runs OnEnable before Start, so RefreshBio runs twice here.
	/// Both calls need CrewQuarterPanel.SelectedChar to be set already.
	/// </summary>
	void Start()
	{
		RefreshBio();

		CharacterManager.Access.OnNewCharacterSelection += OnNewCharacterSelection;
	}
	void OnEnable()
	{
		RefreshBio();
	}

	void OnDestroy()
	{
		CharacterManager.Access.OnNewCharacterSelection -= OnNewCharacterSelection;
	}

	public void OnNewCharacterSelection(ControllerChar c,bool isSame)
	{
		// The event's own character argument is ignored, and the panel's SelectedChar is read
		// instead. The card therefore shows the new character only if the panel's handler has
		// already updated that field.
		controller = CrewQuarterPanel.Access.SelectedChar;
		RefreshBio();
	}

	/// <summary>
	/// Every assigned reference is used without a null check, so an unset inspector field or a null
	/// SelectedChar throws here.
	/// </summary>
	public void RefreshBio()
	{
		controller  = CrewQuarterPanel.Access.SelectedChar;
		Portrait.sprite = controller.RefCharDesign.CharacterSpriteBioSpritePortrait;
		Flag.sprite = controller.RefCharDesign.FlagBioSprite;
		AgeText.text = controller.CharacterStats.Age.ToString();
		RankText.text = controller.CharacterStats.GetRankString();
		CountryText.text = controller.CharacterStats.GetCountryText();
		// Units are plain suffixes on the stored numbers, so a height of 1.8 displays as "1.8M"
		// and a weight of 72 as "72KG".
		HeightText.text = (controller.CharacterStats.Height) + "M";
		WeightText.text = (controller.CharacterStats.Weight) + "KG";
		
		FirstName.text = controller.CharacterStats.FirstName;
		LastName.text = controller.CharacterStats.Name;

		ClassText.text = controller.CharacterStats.GetClassString();
		RoleText.text = controller.CharacterStats.GetRoleString();
		SpecialityText.text = controller.CharacterStats.GetSpecialityString();

		BackgroundText.text = controller.RefCharDesign.GetBackgroundText();
		FlightTimeText.text = controller.RefCharDesign.GetFlightTimeText();

		CrewIDText.text = controller.CharacterStats.ID;

		BioStoryTitle.text = controller.RefCharDesign.GetStoryTitleText();
		BioStoryText.text = controller.RefCharDesign.GetStoryText();
	}
}
