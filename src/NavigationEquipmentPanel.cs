/*
 * Drives the character header of the equipment screen. The left and right buttons step through the
 * crew list by index with wraparound, and the portrait, name and role follow
 * CrewQuarterPanel.SelectedChar. A character whose index is alive is selected through
 * CharacterManager, whose OnNewCharacterSelection event this panel handles. Any other character is
 * set on CrewQuarterPanel directly. Listeners added in Start are removed in OnDestroy.
 */
using TMPro;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;
public class NavigationEquipmentPanel : MonoBehaviour
{
    public CharacterEquipmentManager EquipmentManager;
    public Button LeftButton;
    public Button RightButton;
    public int CurrentIndex = 0;

    public Image CurrentPortrait;
    public TextMeshProUGUI FullName;
    public TextMeshProUGUI Title;

    /// <summary>
    /// After EquipmentManager.Initialize the sprite is assigned again from
    /// GetCharacterByIndex(CurrentIndex), using IsEva as read at that point.
    /// </summary>
    private void Start()
    {
        LeftButton.onClick.AddListener(OnClickLeft);
        RightButton.onClick.AddListener(OnClickRight);
        CurrentIndex = Singleton<CharacterManager>.Access.GetCharacterIndex(Singleton<CrewQuarterPanel>.Access.SelectedChar);
        UpdatePortrait(EquipmentManager.IsEva);
        EquipmentManager.Initialize(Singleton<CrewQuarterPanel>.Access.SelectedChar, this.transform);
        CurrentIndex = Singleton<CharacterManager>.Access.GetCharacterIndex(Singleton<CrewQuarterPanel>.Access.SelectedChar);
        Singleton<CharacterManager>.Access.OnNewCharacterSelection += OnNewCharacterSelection;
        CurrentPortrait.sprite = EquipmentManager.IsEva ? Singleton<CharacterManager>.Access.GetCharacterByIndex(CurrentIndex).GetCharacterSpriteUIEquipmentEVA() : Singleton<CharacterManager>.Access.GetCharacterByIndex(CurrentIndex).GetCharacterSpriteUIEquipmentIVA();
    }

    private void OnDestroy()
    {
        LeftButton.onClick.RemoveListener(OnClickLeft);
        RightButton.onClick.RemoveListener(OnClickRight);
        Singleton<CharacterManager>.Access.OnNewCharacterSelection -= OnNewCharacterSelection;
    }

    /// <summary>
    /// Rereads the character from CrewQuarterPanel rather than the event arguments, then refreshes
    /// the portrait and reinitialises EquipmentManager.
    /// </summary>
    public void OnNewCharacterSelection(ControllerChar controller, bool isSame)
    {
        CurrentIndex = Singleton<CharacterManager>.Access.GetCharacterIndex(Singleton<CrewQuarterPanel>.Access.SelectedChar);
        UpdatePortrait(EquipmentManager.IsEva);
        EquipmentManager.Initialize(Singleton<CrewQuarterPanel>.Access.SelectedChar, this.transform);
    }

    public void OnClickRight()
    {

        // Steps back one index and wraps to the last character: with 4 characters, index 0 goes to
        // 3.
        CurrentIndex = CurrentIndex - 1 >= 0 ? CurrentIndex - 1 : Singleton<CharacterManager>.Access.GetAllChar().Count - 1;
        // The index into GetAllChar is mapped to its index among living characters for selection.
        // Otherwise EquipmentManager is reinitialised here, since no selection call is made.
        if (Singleton<CharacterManager>.Access.IsCharacterIndexAlive(CurrentIndex))
        {
            Singleton<CharacterManager>.Access.SetPlayerSelectedByIndex(Singleton<CharacterManager>.Access.GetCharacterIndexAlive(Singleton<CharacterManager>.Access.GetAllChar()[CurrentIndex]));
        }
        else
        {
            Singleton<CrewQuarterPanel>.Access.SelectedChar = Singleton<CharacterManager>.Access.GetCharacterByIndex(CurrentIndex);
            EquipmentManager.Initialize(Singleton<CrewQuarterPanel>.Access.SelectedChar, this.transform);
        }

        UpdatePortrait(EquipmentManager.IsEva);
    }

    public void OnClickLeft()
    {
        // Steps forward and wraps past the end: with 4 characters, index 3 goes to 0; the rest
        // mirrors OnClickRight.
        CurrentIndex = CurrentIndex + 1 < Singleton<CharacterManager>.Access.GetAllChar().Count ? CurrentIndex + 1 : 0;
        if (Singleton<CharacterManager>.Access.IsCharacterIndexAlive(CurrentIndex))
        {
            Singleton<CharacterManager>.Access.SetPlayerSelectedByIndex(Singleton<CharacterManager>.Access.GetCharacterIndexAlive(Singleton<CharacterManager>.Access.GetAllChar()[CurrentIndex]));
        }
        else
        {
            Singleton<CrewQuarterPanel>.Access.SelectedChar = Singleton<CharacterManager>.Access.GetCharacterByIndex(CurrentIndex);
            EquipmentManager.Initialize(Singleton<CrewQuarterPanel>.Access.SelectedChar, this.transform);
        }

        UpdatePortrait(EquipmentManager.IsEva);
    }
    public void UpdatePortrait(bool IsEva)
    {
        // Returns without changes when nothing is selected. The portrait is white if
        // CharacterIsAlive is true, otherwise DeadColor.
        if (Singleton<CrewQuarterPanel>.Access.SelectedChar == null) return;
        CurrentPortrait.sprite = IsEva ? Singleton<CrewQuarterPanel>.Access.SelectedChar.GetCharacterSpriteUIEquipmentEVA() : Singleton<CrewQuarterPanel>.Access.SelectedChar.GetCharacterSpriteUIEquipmentIVA();
        CurrentPortrait.color = Singleton<CrewQuarterPanel>.Access.SelectedChar.CharacterIsAlive.Value ? UnityEngine.Color.white : Singleton<CrewQuarterPanel>.Access.DeadColor;
        FullName.text = Singleton<CrewQuarterPanel>.Access.SelectedChar.CharacterFullName;
        Title.text = Singleton<CrewQuarterPanel>.Access.SelectedChar.CharacterStats.GetRoleString();
    }
}
