/*
 * One difficulty option in the difficulty panel. Initialize sets its label, how many icons show
 * and whether it is locked, for difficulties 1 to 3. Locked buttons ignore all pointer events.
 * Hovering highlights the button, and leaving keeps the highlight only for the panel's selected
 * option. A click makes it the panel's selection and highlights it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

public class UI_Button_Difficulty_Selection : UI_HelpBubble
{
    [Header("Hiearchy ref")]
    [SerializeField] private System.Collections.Generic.List<Image> Symbol;
    [SerializeField] private TMP_Text Text;
    [SerializeField] System.Collections.Generic.List<GameObject> CustomOutlines;
    [Header("asset ref")]
    [SerializeField] Color Yellow;
    [SerializeField] Sprite CadnaLocked;
    [SerializeField] Sprite skull;
    [SerializeField] LocalizedString Discovery;
    [SerializeField] LocalizedString Normal;
    [SerializeField] LocalizedString Hardcore;
    [SerializeField] LocalizedString LockedStateNormal;
    [SerializeField] LocalizedString LockedStateHardcore;
    public bool _locked = false;
    /// <summary>
    /// Looks up the parent panel on every read, so the button must sit under a
    /// UI_Difficulty_pannel.
    /// </summary>
    public bool IsSelected => GetComponentInParent<UI_Difficulty_pannel>().SelectedOption == this;
    
    /// <summary>
    /// Difficulty 1 is never locked. For example, difficulty 3 unlocked shows three skulls, and
    /// locked shows one lock icon with the locked text. Other values leave the text and lock state
    /// unchanged but still clear the highlight.
    /// </summary>
    public void Initialize(int difficulty, bool Unlocked)
    {
        switch (difficulty)
        {
            case 1:
                Text.text = UtilityClass.Translate(Discovery);
                RefreshSymbols(1, skull);
                _locked = false;
                break;
            case 2:
                Text.text = Unlocked ? UtilityClass.Translate(Normal) : UtilityClass.Translate(LockedStateNormal);
                RefreshSymbols(Unlocked ? 2 : 1, Unlocked ? skull : CadnaLocked);
                _locked = !Unlocked;
                break;
            case 3: 
                Text.text = Unlocked ? UtilityClass.Translate(Hardcore) : UtilityClass.Translate(LockedStateHardcore);
                RefreshSymbols(Unlocked ? 3 : 1, Unlocked ? skull : CadnaLocked); 
                _locked = !Unlocked;
                break;               
        }
        Hightlight(false);
    }

    /// <summary>
    /// Symbol needs at least three images. For number 2, indexes 0 and 1 are shown with the sprite
    /// and index 2 is hidden.
    /// </summary>
    private void RefreshSymbols(int number, Sprite sprite)
    {
        for (int i = 0; i < 3; i++)
        {
            Symbol[i].gameObject.SetActive(i <= number - 1);
            if(i <= number - 1)
                Symbol[i].sprite = sprite;
        }
    }
    
    public void Hightlight(bool value)
    {
        foreach (var outline in CustomOutlines)
        {
            outline.SetActive(value);
        }
        Text.color = value ? Yellow : Color.white;
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (_locked)
            return;
        base.OnPointerEnter(eventData);
        Hightlight(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (_locked)
            return;
        base.OnPointerExit(eventData);
        // Leaving keeps the highlight only if this button is the current selection.
        Hightlight(IsSelected);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (_locked)
            return;
        base.OnPointerClick(eventData);
        // The panel clears every button's highlight, this one included, so Hightlight(true) must
        // come after this call.
        GetComponentInParent<UI_Difficulty_pannel>().NewSelectedOption(this);
        Hightlight(true);
    }
}
