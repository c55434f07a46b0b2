/*
 * Shows a privacy consent panel with a blur behind it until the AcceptedPrivacyPolicy PlayerPrefs
 * key exists, and shows the menu once it does. The check runs at both Start and Initialization.
 */
using UnityEngine;

public class PlayFabLogin : Singleton<PlayFabLogin>
{
    public GameObject Menu;
    public GameObject Blur;
    public GameObject Analytics;

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        Analytics.SetActive(!PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
        Blur.SetActive(!PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
        Menu.SetActive(PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
    }

    public void AcceptConsent()
    {
        // This only records consent. The panels switch at the next Start or Initialization,
        // because nothing here toggles them.
        PlayerPrefs.SetInt("AcceptedPrivacyPolicy", 1);
    }

    protected override void Start()
    {
        base.Start();
        Analytics.SetActive(!PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
        Blur.SetActive(!PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
        Menu.SetActive(PlayerPrefs.HasKey("AcceptedPrivacyPolicy"));
    }
}
