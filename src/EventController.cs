/*
 * Shows one vote option as a label with the event name and its vote count, plus a fill gauge whose
 * background switches to the activated colour when the fill is exactly full.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventController : MonoBehaviour
{
    public TMP_Text Text;
    public Image Jauge;
    public Image Background;
    public HazardEvent HazardEvt;
    public Color NormalBg;
    public Color ActivatedBg;
    public enum HazardEvent
    {
        sismic,
        shortage, 
        confused, 
        blind, 
        exhaust,
        lootbox
    }

    public void RefreshJauge(float amount)
    {
        Jauge.fillAmount = amount;
        Background.color = (amount == 1) ? ActivatedBg : NormalBg;
    }

    private void Start()
    {
        RefreshVote(0, HazardEvt);
    }

    [EasyButtons.Button]
    public void RefreshVote(int numberVote, HazardEvent hazardEvent)
    {
        HazardEvt = hazardEvent;
        // For blind with 3 votes the label reads "!blind (3)".
        Text.text = $"!{HazardEvt.ToString()} ({numberVote})";
    }

}
