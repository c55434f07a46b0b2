/*
 * Drives the in-game calendar and the global time scale. Each frame Update advances Hour by scaled
 * real time and rolls it into Day. GameSpeed is mirrored into Time.timeScale through a change
 * callback registered in OnEnable and removed in OnDisable. Because Time.deltaTime is scaled, a
 * GameSpeed of 0 also freezes the clock. PauseGame keeps the current speed in oldGameSpeed so the
 * resume methods can restore it.
 */
using DG.Tweening;
using MimeRia;
using UnityEngine.Localization;
using UnityEngine;
using EasyButtons;

namespace MimeRia.Clock
{
    public class ClockController : Singleton<ClockController>
    {

        [Header("LOCALIZATION")]
        public LocalizedString DaysLocalization;
        public LocalizedString HoursLocalization;
        public LocalizedString MinutesLocalization;
        public LocalizedString SecondsLocalization;

        [Header("GAMEDESIGN")]
        [SerializeField] private int _irlMinutePerDay;
        [SerializeField] private int _hourPerDay;
        [Header("REAL TIME DATA")]
        public  float oldGameSpeed;

        public float GetGameSpeed => GameSpeed.Value;
        public CustomFloat GameSpeed;
        public CustomFloat Hour;
        public CustomInt Day;

        [Button]
        public void SetGameSpeed(float value)
        {
            GameSpeed.Set(value);
        }

        [Button]
        public void SetHour(float value)
        {
            Hour.Set(value);
        }

        [Button]
        public void SetDay(int value)
        {
            Day.Set(value);
        }

        #region Initialization
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            oldGameSpeed = 1;
            GameSpeed.Value = 1f;
            // Applies the time scale directly instead of waiting for the change callback
            // registered in OnEnable.
            RefreshGameSpeed(1);
        }
        #endregion

        void Update()
        {
            // Adds this frame's in-game hours. With 24 hours per day and 24 real minutes per day,
            // a 1-second frame adds 24 / 1440 = 1/60 hour.
            Hour.Value += (Time.deltaTime * _hourPerDay) / (_irlMinutePerDay * 60);

            if(Hour.Value >= _hourPerDay)
            {
                // Rolls over to hour 0 of the next day; any amount past _hourPerDay is dropped.
                Hour.Value = 0;
                Day.Value++;
            }
        }

        #region Event Register
        protected override void OnEnable()
        {
            base.OnEnable();
            GameSpeed.RegisterEvent(RefreshGameSpeed);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GameSpeed.UnRegisterEvent(RefreshGameSpeed);
        }
        #endregion

        #region Callbacks
        private void RefreshGameSpeed(float newValue, float oldValue = 0f)
        {
            Time.timeScale = GameSpeed.Get();
        }
        #endregion

        #region Public methodes
        /// <summary>
        /// After pause or resume Game speed of the game is automaticly updated
        /// </summary>
        public void PauseGame()
        {
            // Saved before zeroing so ResumeLastGameSpeed has a speed to restore; calling this
            // twice in a row stores 0.
            oldGameSpeed = GameSpeed.Value;
            GameSpeed.Value = 0;
        }

        public void ResumeLastGameSpeed()
        {
            GameSpeed.Value = oldGameSpeed;
        }

        public void PauseOrResumeLastGameSpeed()
        {
            if (GameSpeed.Value == 0)
            {
                if(oldGameSpeed != 0)
                {
                    ResumeLastGameSpeed();
                }
                else
                {
                    // The saved speed is 0, so resuming would stay paused; normal speed is used
                    // instead.
                    SetGameSpeed(1);
                }
                
            }
            else
            {
                PauseGame();
            }
        }
        #endregion
    }
}
