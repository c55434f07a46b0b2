/*
 * Fills an event panel with either a still artwork or a playing video, plus a title, a description
 * and one BouttonEventBox per action. Both Initialize variants switch which media object is
 * visible, then share ConfigureBox for the text and buttons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Video;

public class UI_PannelEvent : MonoBehaviour
{
    [SerializeField] private Image ConceptArt;
    [SerializeField] private TMP_Text Title;
    [SerializeField] private TMP_Text Description;
    [SerializeField] private TMP_Text MainTitle;

    [SerializeField] LocalizedString EventDefaultTitle;
    public GameObject bouttonPrefab;
    public Transform MasterBouttons;

    public VideoPlayer RefVideo;
    List<BouttonEventBox> instanciedBoutton;

    public void Initialize(Sprite artwork, string title, string description, List<PannelManager.UnityActionString> actions, string mainTitle = "")
    {   
        RefVideo.gameObject.SetActive(false);
        ConceptArt.gameObject.SetActive(true);

        ConceptArt.sprite = artwork;

        ConfigureBox(title, description, actions, mainTitle);
    }

    public void InitializeForVideo(VideoClip video, string title, string description, List<PannelManager.UnityActionString> actions, string mainTitle = "", bool pauseGame = false)
    {   
        RefVideo.gameObject.SetActive(true);
        ConceptArt.gameObject.SetActive(false);

        RefVideo.clip = video;
        RefVideo.Play();
        
        ConfigureBox(title, description, actions, mainTitle);
    }

    private void ConfigureBox(string title, string description, List<PannelManager.UnityActionString> actions, string mainTitle = "")
    {   
        Title.text = title;
        Description.text = description;

        // Each action becomes a button whose click calls a.action. The button text is translated
        // here, while the tooltip is passed as a LocalizedString for the button to translate.
        actions.ForEach((a) =>
        {
            Instantiate(bouttonPrefab, MasterBouttons).GetComponent<BouttonEventBox>().Initialize(() => { a.action.Invoke(); }, a.character, a.skill, a.text.Translate(), a.tooltip, a.disable);
        });

        // MainTitle is written only for a non-empty mainTitle; otherwise its current text stays.
        if(mainTitle != "")
            MainTitle.text = mainTitle != "" ? mainTitle : EventDefaultTitle.Translate();
    }

    /// <summary>
    /// EasyButtons exposes this method and PauseVideo as inspector buttons for controlling the
    /// video by hand.
    /// </summary>
    [EasyButtons.Button]
    public void PlayVIdeo()
    {  
        RefVideo.Play();
    }

    [EasyButtons.Button]
    public void PauseVideo()
    {  
        RefVideo.Pause();
    }

}
