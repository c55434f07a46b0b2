/*
 * Shows the crew carousel: one portrait per character plus the selected character's name, rank and
 * skill widgets. Start creates the portraits in the order of CharacterManager.GetAllChar, so list
 * index and character index match. UpdatePortraits shows the current portrait in the centre and
 * its wrap-around neighbours on each side. The two buttons animate one step around the ring, then
 * commit the new index through CharacterManager or, for dead characters, straight into
 * CrewQuarterPanel.SelectedChar. currentIndex is always taken back from the panel's SelectedChar
 * on enable and on selection events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using MimeRia.Character;
public class NavigationSkillPanelManager : MonoBehaviour
{
	public Button leftButton;

	public Button rightButton;

	public SkillsInfoManager skillManager;

	public TextMeshProUGUI fullNameText;

	public TextMeshProUGUI titleText;

	public Transform content;

	public GameObject portraitPrefab;

	/// <summary>
	/// Parallel to CharacterManager.GetAllChar(), so portraits[i] is the portrait of the character
	/// at index i.
	/// </summary>
	public List<GameObject> portraits = new List<GameObject>();

	/// <summary>
	/// Three slots used as left (0), centre (1) and right (2). At least three entries are required.
	/// </summary>
	public List<Transform> startPos;

	public int currentIndex = 0;

	UnityEngine.Events.UnityAction OnChangePortrait;

	/// <summary>
	/// Tint for living side portraits, so they stand back behind the full-white centre one.
	/// </summary>
	Color transparentColor = new Color(0.8f, 0.8f, 0.8f, 0.5f);

	// Start is called before the first frame update
	void Start()
	{
		// leftButton triggers OnClickRight and rightButton triggers OnClickLeft. OnDestroy removes
		// the same pairs.
		leftButton.onClick.AddListener(OnClickRight);

		rightButton.onClick.AddListener(OnClickLeft);
		CharacterManager.Access.GetAllChar().ForEach(g => 
		{
			var go = Instantiate(portraitPrefab, content);
			go.GetComponent<Image>().sprite = g.GetCharacterSpritePortrait();
			portraits.Add(go);
		});
		currentIndex = CharacterManager.Access.GetCharacterIndex(CrewQuarterPanel.Access.SelectedChar);
		CharacterManager.Access.OnNewCharacterSelection += OnNewCharacterSelection;
		UpdatePortraits();
	}
	void OnEnable()
	{
		// On the first activation this runs before Start has created any portraits, and
		// UpdatePortraits then returns at its empty-list check. The buttons are re-enabled here in
		// case the panel was hidden during an animation that disabled them.
		currentIndex = CharacterManager.Access.GetCharacterIndex(CrewQuarterPanel.Access.SelectedChar);
		UpdatePortraits();
		leftButton.enabled = true;
		rightButton.enabled = true;
	}

	public void OnNewCharacterSelection(ControllerChar controller, bool isSame)
	{
		// Reads the panel's SelectedChar rather than the event argument, so the index is correct
		// only after CrewQuarterPanel has updated that field.
		currentIndex = CharacterManager.Access.GetCharacterIndex(CrewQuarterPanel.Access.SelectedChar);
		UpdatePortraits();
	}

	void OnDestroy()
	{
		leftButton.onClick.RemoveListener(OnClickRight);

		rightButton.onClick.RemoveListener(OnClickLeft);

		CharacterManager.Access.OnNewCharacterSelection -= OnNewCharacterSelection;
	}

	/// <summary>
	/// Rebuilds the skill widgets and the three visible portraits from
	/// CrewQuarterPanel.SelectedChar and currentIndex. currentIndex must agree with that character.
	/// </summary>
	[EasyButtons.Button]
	public void UpdatePortraits()
	{
		if(portraits.Count== 0 )
		{
			return;
		}
		var char_ = CrewQuarterPanel.Access.SelectedChar;
		// The skill widgets are only initialised while this object is active in the hierarchy. The
		// name, rank and portraits are updated either way.
		if (this.gameObject.activeInHierarchy)
		{
			skillManager.agronomySkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.AGRONOMY),char_.GetCharacterSkillModification(SKILL.AGRONOMY), OnChangePortrait);
			skillManager.athleticsSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.ATHLETICISM), char_.GetCharacterSkillModification(SKILL.ATHLETICISM),OnChangePortrait);
			skillManager.computerScienceSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.INFORMATIC), char_.GetCharacterSkillModification(SKILL.INFORMATIC), OnChangePortrait);
			skillManager.drillingSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.DRILLING), char_.GetCharacterSkillModification(SKILL.DRILLING),OnChangePortrait);
			skillManager.electronicsSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.ELECTRONIC), char_.GetCharacterSkillModification(SKILL.ELECTRONIC),OnChangePortrait);
			skillManager.repairSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.REPARATION), char_.GetCharacterSkillModification(SKILL.REPARATION),OnChangePortrait);

			skillManager.medecineSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.MEDECINE), char_.GetCharacterSkillModification(SKILL.MEDECINE), OnChangePortrait);
			skillManager.craftingSkill.Initialize(char_.GetCharacterInitialCompetence(SKILL.CRAFTING), char_.GetCharacterSkillModification(SKILL.CRAFTING),OnChangePortrait);
		}
		fullNameText.text = char_.CharacterFullName;
		titleText.text = char_.GetCharacterRank();
		// All portraits are hidden first, so only the centre portrait and its neighbours end up
		// visible.
		portraits.ForEach(p =>
		{
			p.SetActive(false);
		});
		// Moving the centre portrait to the last sibling draws it above the side portraits.
		portraits[currentIndex].transform.SetAsLastSibling();
		portraits[currentIndex].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex) ? Color.white : CrewQuarterPanel.Access.DeadColor;
		portraits[currentIndex].transform.position = startPos[1].position;
		portraits[currentIndex].SetActive(true);
		// With one character there are no neighbours, so only the centre portrait is shown.
		if (portraits.Count == 1)
		{
			return;
		}
		// The neighbours wrap around the ring. With 4 portraits and currentIndex 0, portrait 3
		// goes left and portrait 1 goes right. With 2 portraits, index 1 is both neighbours: it is
		// placed right and then left, so it ends on the left.
		if (currentIndex == 0)
		{
			portraits[currentIndex + 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex + 1) ? transparentColor : CrewQuarterPanel.Access.DeadColor;
			portraits[portraits.Count - 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(portraits.Count -1 ) ? transparentColor : CrewQuarterPanel.Access.DeadColor;

			portraits[currentIndex + 1].transform.position = startPos[2].position;
			portraits[portraits.Count - 1].transform.position = startPos[0].position;
			portraits[currentIndex + 1].SetActive(true);
			portraits[portraits.Count - 1].SetActive(true);
		}
		else if (currentIndex == portraits.Count - 1)
		{
			
			portraits[currentIndex - 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex - 1) ? transparentColor : CrewQuarterPanel.Access.DeadColor;
			portraits[0].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(0) ? transparentColor : CrewQuarterPanel.Access.DeadColor;

			portraits[0].transform.position = startPos[2].position;
			portraits[currentIndex - 1].transform.position = startPos[0].position;
			portraits[0].SetActive(true);
			portraits[currentIndex - 1].SetActive(true);
		}
		else
		{
			portraits[currentIndex - 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex - 1) ? transparentColor : CrewQuarterPanel.Access.DeadColor;
			portraits[currentIndex + 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex + 1) ? transparentColor : CrewQuarterPanel.Access.DeadColor;

			portraits[currentIndex - 1].transform.position = startPos[0].position;
			portraits[currentIndex + 1].transform.position = startPos[2].position;
			portraits[currentIndex + 1].SetActive(true);
			portraits[currentIndex - 1].SetActive(true);
		}
	}

	/// <summary>
	/// Eases the transform towards the target in local space. Each frame covers a fixed fraction of
	/// the remaining distance: with a 0.02 fixed timestep the factor is 0.5, so each frame halves
	/// the gap. The loop ends once the gap is within 0.1 units.
	/// </summary>
	IEnumerator MoveAnimation(Transform fromPos,Vector3 toPos)
	{
		while (Vector3.Distance(fromPos.localPosition, toPos) > 0.1f)
		{
			fromPos.localPosition = Vector3.Lerp(fromPos.localPosition, toPos, Time.fixedDeltaTime * 25);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Steps one place back around the ring. The centre portrait slides right, the previous one
	/// (wrapping from 0 to the last) slides to the centre, and the old right neighbour is hidden.
	/// Both buttons are disabled until the callback given to WaitAllCoroutine runs.
	/// </summary>
	void OnClickRight()
	{
		// Stopping running moves first keeps two animations from pulling the same portrait towards
		// different slots.
		StopAllCoroutines();
		OnChangePortrait?.Invoke();
		leftButton.enabled = false;
		rightButton.enabled = false;
		// Snapping the centre portrait back to the centre slot gives the slide a known starting
		// point, even if an earlier move was cut short.
		portraits[currentIndex].transform.position = startPos[1].position;
		portraits[currentIndex].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex) ? transparentColor : CrewQuarterPanel.Access.DeadColor;
		portraits[currentIndex - 1 >= 0 ? currentIndex - 1 : portraits.Count - 1].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex - 1 >= 0 ? currentIndex - 1 : portraits.Count - 1) ? Color.white : CrewQuarterPanel.Access.DeadColor;
		portraits[currentIndex + 1 < portraits.Count ? currentIndex + 1 : 0].SetActive(false);
		List<IEnumerator> list = new List<IEnumerator>();
		list.Add(MoveAnimation(portraits[currentIndex].transform,startPos[2].localPosition));
		list.Add(MoveAnimation(portraits[currentIndex - 1 >= 0 ? currentIndex - 1 : portraits.Count - 1].transform, startPos[1].localPosition));
		StartCoroutine(this.WaitAllCoroutine(list, () =>
		{
			// currentIndex is only changed inside the callback, so every index used above still
			// refers to the position before the step.
			currentIndex = currentIndex - 1 >= 0 ? currentIndex - 1 : portraits.Count - 1;
			if (CharacterManager.Access.IsCharacterIndexAlive(currentIndex))
			{
				// A living character is selected through CharacterManager, after its all-character
				// index has been converted with GetCharacterIndexAlive.
				CharacterManager.Access.SetPlayerSelectedByIndex(CharacterManager.Access.GetCharacterIndexAlive(CharacterManager.Access.GetAllChar()[currentIndex]));
			}
			else
			{
				// A dead character is written straight into the panel's SelectedChar, and the view
				// is redrawn here.
				CrewQuarterPanel.Access.SelectedChar = CharacterManager.Access.GetCharacterByIndex(currentIndex);
				UpdatePortraits();
			}
			leftButton.enabled = true;
			rightButton.enabled = true;
		}
		   ));
	}

	/// <summary>
	/// Mirror of OnClickRight. The centre portrait slides left, the next one (wrapping from the
	/// last to 0) slides to the centre, and the old left neighbour is hidden. The callback then
	/// steps currentIndex forward.
	/// </summary>
	void OnClickLeft()
	{
		StopAllCoroutines();
		OnChangePortrait?.Invoke();
		rightButton.enabled = false;
		leftButton.enabled = false;
		portraits[currentIndex].transform.position = startPos[1].position;
		portraits[currentIndex].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex) ? transparentColor : CrewQuarterPanel.Access.DeadColor;
		portraits[currentIndex + 1 < portraits.Count ? currentIndex + 1 : 0].GetComponent<Image>().color = CharacterManager.Access.IsCharacterIndexAlive(currentIndex + 1 < portraits.Count ? currentIndex + 1 : 0) ? Color.white : CrewQuarterPanel.Access.DeadColor;
		portraits[currentIndex - 1 >= 0 ? currentIndex - 1 : portraits.Count - 1].SetActive(false);
		List<IEnumerator> list = new List<IEnumerator>();
		list.Add(MoveAnimation(portraits[currentIndex].transform, startPos[0].localPosition));
		list.Add(MoveAnimation(portraits[currentIndex + 1 < portraits.Count ? currentIndex + 1 : 0].transform, startPos[1].localPosition));
		StartCoroutine(this.WaitAllCoroutine(list, () =>
		{
			currentIndex = currentIndex + 1 < portraits.Count ? currentIndex + 1 : 0;
			if (CharacterManager.Access.IsCharacterIndexAlive(currentIndex))
			{
				CharacterManager.Access.SetPlayerSelectedByIndex(CharacterManager.Access.GetCharacterIndexAlive(CharacterManager.Access.GetAllChar()[currentIndex]));
			}
			else
			{
				CrewQuarterPanel.Access.SelectedChar = CharacterManager.Access.GetCharacterByIndex(currentIndex);
				UpdatePortraits();
			}
			leftButton.enabled = true;
			rightButton.enabled = true;
		}));
	}
}
