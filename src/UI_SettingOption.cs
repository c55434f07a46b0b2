/*
 * Base settings row with a label and empty virtual hooks for initializing and stepping options.
 */
using EasyButtons;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UI_SettingOption : UI_HelpBubble
{
    public TMP_Text Text;

    [SerializeField] private GameObject List;
    [SerializeField] private GameObject CheckBox;
    [SerializeField] private GameObject DropDown;

    public virtual void Initialize()
    {

    }
    
    public virtual void NextOption()
    {
        
    }

    public virtual void LastOption()
    {
        
    }

    /// <summary>
    /// Shows one control: 0 list, 1 checkbox, 2 dropdown; any other value hides all three.
    /// </summary>
    [Button]
    public void ActiveOption(int option)
    {
        List.SetActive(option == 0);
        CheckBox.SetActive(option == 1);
        DropDown.SetActive(option == 2);
    }
}
