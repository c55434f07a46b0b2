/*
 * Clicking this object asks PannelManager to show a panel with Artwork and the title "Roadmap",
 * with empty body text. The panel has one button labelled by Validate, and that button closes the
 * current front panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

public class RoadmapController : MonoBehaviour
{
    public Sprite Artwork;
    public LocalizedString Validate;

    private void OnMouseDown()
    {
        List<PannelManager.UnityActionString> cases = new List<PannelManager.UnityActionString>();
        
        cases.Add(new PannelManager.UnityActionString(() => {Singleton<PannelManager>.Access.CloseCurrentFrontPannel(true, true); }, Validate));

        Singleton<PannelManager>.Access.NewEvent169(Artwork, "Roadmap", "", cases);
    }
}
