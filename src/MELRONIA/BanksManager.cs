/*
 * Loads the FMOD banks the game needs and swaps the localized dialogue banks to match two locale
 * settings, one for AI dialogue and one for character dialogue. ActualiseBanks reads the AI locale
 * from the saved game language, then starts a coroutine. The coroutine loads any missing bank,
 * unloads every other language's dialogue bank before loading the chosen one, waits until FMOD
 * reports nothing still loading, and then invokes the stored callback. The SetLocale methods
 * change one locale and can trigger the same reload, and Start runs the first load.
 */
using EasyButtons;
using QFSW.QC;
using System;
using System.Collections;
using UnityEngine;

namespace MELRONIA
{
    public class BanksManager : Singleton<BanksManager>
    {
        public LOCALISATION LocalisationAI = LOCALISATION.EN;
        public LOCALISATION LocalisationCharacters = LOCALISATION.NATIVE;

        /// <summary>
        /// Holds only the callback of the most recent refresh request. A new request replaces it,
        /// and the SetLocaleForAI overload without a callback clears it.
        /// </summary>
        Action OnBanksLoaded;

        [Button]
        public void ActualiseBanks(Action OnBanksLoadedCallBack = null)
        {
            OnBanksLoaded = OnBanksLoadedCallBack;
            // LoadOptions resets the AI locale from the saved settings, so SetLocaleForAI refreshes
            // the banks without going through here.
            LoadOptions();
            StartCoroutine(ActualiseBanksCo());
        }
        public void SetLocaleForAI(LOCALISATION Localisation = LOCALISATION.EN, bool autoActualise = false)
        {
            LocalisationAI = Localisation;
            if (autoActualise)
            {
                // Clears any earlier callback so that this reload does not fire it.
                OnBanksLoaded = null;
                StartCoroutine(ActualiseBanksCo());
            }
        }
        public void SetLocaleForAI(LOCALISATION Localisation = LOCALISATION.EN, bool autoActualise = false, Action OnBanksLoadedCallBack = null)
        {
            LocalisationAI = Localisation;
            if (autoActualise)
            {
                OnBanksLoaded = OnBanksLoadedCallBack;
                StartCoroutine(ActualiseBanksCo());
            }
        }
        /// <summary>
        /// LoadOptions does not touch the character locale, so this refresh can go through
        /// ActualiseBanks. That path also resets the AI locale from the saved language.
        /// </summary>
        public void SetLocaleForCharacters(LOCALISATION Localisation = LOCALISATION.NATIVE, bool autoActualise = false)
        {
            LocalisationCharacters = Localisation;
            if (autoActualise)
                ActualiseBanks();
        }
        public void SetLocaleForCharacters(LOCALISATION Localisation = LOCALISATION.NATIVE, bool autoActualise = false, Action OnBanksLoadedCallBack = null)
        {
            LocalisationCharacters = Localisation;
            if (autoActualise)
                ActualiseBanks(OnBanksLoadedCallBack);
        }

        public void Start()
        {
            ActualiseBanks();
        }

        IEnumerator ActualiseBanksCo()
        {
            #region Load SFX/Music/String Ref/Localized Dialogs
            string bank = "SFX.strings";
            // The strings bank lets FMOD resolve event paths such as event:/Characters/Foot Steps.
            // Passing false loads only the bank itself; sample data is loaded per event, as
            // AudioSource.Init does.
            if (!FMODUnity.RuntimeManager.HasBankLoaded(bank)) FMODUnity.RuntimeManager.LoadBank(bank, false);

            bank = "SFX";
            if (!FMODUnity.RuntimeManager.HasBankLoaded(bank)) FMODUnity.RuntimeManager.LoadBank(bank, false);

            bank = "Music";
            if (!FMODUnity.RuntimeManager.HasBankLoaded(bank)) FMODUnity.RuntimeManager.LoadBank(bank, false);

            // Bank names are the prefix plus the enum name, so LOCALISATION.FR gives Dialogues
            // AI_FR. If that bank is already loaded nothing changes. Otherwise every loaded
            // language variant is unloaded first, so only one AI dialogue bank stays loaded.
            if (!FMODUnity.RuntimeManager.HasBankLoaded("Dialogues AI_" + LocalisationAI.ToString()))
            {
                foreach (LOCALISATION language in (LOCALISATION[])Enum.GetValues(typeof(LOCALISATION)))
                {
                    if (FMODUnity.RuntimeManager.HasBankLoaded("Dialogues AI_" + language.ToString()))
                        FMODUnity.RuntimeManager.UnloadBank("Dialogues AI_" + language.ToString());
                }
                FMODUnity.RuntimeManager.LoadBank("Dialogues AI_" + LocalisationAI.ToString(), false);
            }
            if (!FMODUnity.RuntimeManager.HasBankLoaded("Dialogues Characters_" + LocalisationCharacters.ToString()))
            {
                foreach (LOCALISATION language in (LOCALISATION[])Enum.GetValues(typeof(LOCALISATION)))
                {
                    if (FMODUnity.RuntimeManager.HasBankLoaded("Dialogues Characters_" + language.ToString()))
                        FMODUnity.RuntimeManager.UnloadBank("Dialogues Characters_" + language.ToString());
                }
                FMODUnity.RuntimeManager.LoadBank("Dialogues Characters_" + LocalisationCharacters.ToString(), false);
            }
            #endregion


            // Polls once per frame until no bank is still loading, so the callback runs only after
            // every bank requested above has finished.
            while (FMODUnity.RuntimeManager.AnyBankLoading() == true)
            {
                yield return null;
            }
            OnBanksLoaded?.Invoke();
        }
        void LoadOptions()
        {
            // Maps the saved game language onto the AI locale. A language with no case here falls
            // back to EN.
            switch (Singleton<JsonManager>.Access.settingsData.game.language)
            {
                case SettingsData.Language.EN:
                    LocalisationAI = LOCALISATION.EN;
                    break;
                case SettingsData.Language.FR:
                    LocalisationAI = LOCALISATION.FR;
                    break;
                case SettingsData.Language.ES:
                    LocalisationAI = LOCALISATION.ES;
                    break;
                default:
                    LocalisationAI = LOCALISATION.EN;
                    break;
            }
        }
    }
}
