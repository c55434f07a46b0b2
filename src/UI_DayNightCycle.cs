/*
 * Clock HUD that subscribes to hour and day change events in Start and redraws on each one. The
 * gauge fills with the fraction of the day elapsed, and the texts show the time and the day
 * number.
 */
using TMPro;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.UI;

public class UI_DayNightCycle : MonoBehaviour
{
    public Image Jauge;
    public TextMeshProUGUI DayText;
    public TextMeshProUGUI HourText;
    private SkyboxManager _skyboxManager;
    // Start is called before the first frame update
    private void Start()
    {
        ClockController.Access.Hour.RegisterEvent(NewHour);
        ClockController.Access.Day.RegisterEvent(NewDay);
        _skyboxManager = Singleton<SkyboxManager>.Access;
    }

    public void NewHour(float newHour, float oldHour)
    {
        // Hours are fractional: 13.5 fills the gauge to 0.5625 and reads 13:30.
        Jauge.fillAmount = newHour / 24;
        HourText.text = System.TimeSpan.FromHours(newHour).ToString("hh':'mm");
    }
    public void NewDay(int newDay, int oldDay)
    {
        DayText.text = LocalizationManager.Translate("MainUI","UI_DAY") + " " + newDay.ToString("F0");
    }
}
