/*
 * Resolution setting backed by a dropdown of fixed width x height labels; choosing one resizes the
 * screen, and the overrides only call the base hooks.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_SettingOption_ChangeResolution : UI_SettingOption
{
    public List<string> PossibleResolution;
    private string _currentResolution;


    public TMP_Dropdown dropdown;
    
    public override void Initialize()
    {
        base.Initialize();        
    }
    
    public override void NextOption()
    {
        base.NextOption();
    }
    
    public override void LastOption()
    {
        base.LastOption();
    }

    private void Start()
    {
        PossibleResolution = new List<string>
        {
            "1024x768", //4/3
            "1152x864", //4/3
            "1176x664", //16/9
            "1280x720", //16/9
            "1280x800",//16/10
            "1280x960", //4/3
            "1280x1024",
            "1360x768",
            "1366x768",
            "1440x900",
            "1600x900",//16/9
            "1600x1024",
            "1600x1200",
            "1680x1050", //16/10
            "1920x1080",//16/9
            "1920x1200",
            "1920x1440",
            "2560x1440",
            "3840x2160",
            "7680x4320"
        };
        Initialize();

        dropdown.ClearOptions();


        dropdown.AddOptions(PossibleResolution);


        // Preselects the entry equal to the current screen resolution; with no match Find returns
        // null and IndexOf gives -1. The listener is added afterwards so the preselection does not
        // resize the screen.
        _currentResolution = PossibleResolution.Find(s => s == $"{Screen.currentResolution.width}x{Screen.currentResolution.height}");
        dropdown.value = PossibleResolution.IndexOf(_currentResolution);
        dropdown.RefreshShownValue();
        dropdown.onValueChanged.AddListener(delegate {
            selectvalue(dropdown);
        });
    }

    private void selectvalue(TMP_Dropdown dropDown)
    {
        // Splits a label such as "1920x1080" into 1920 and 1080 and applies them, keeping the
        // current fullscreen flag.
        string[] v = dropDown.options[dropDown.value].text.Split("x");
        Screen.SetResolution(int.Parse(v[0]), int.Parse(v[1]), Screen.fullScreen);
    }

}
