/*
 * Drives a room's oxygen alarm. AlarmLevel turns the room's oxygen into level 0, 1 or 2 using two
 * balancing thresholds. RefreshAlertLvl runs on every oxygen change and on power change; it stores
 * that level in CurrentLevel and plays it through SwitchAlarm's animator state and sound
 * parameter. With the reactor unpowered, the alarm is forced to level 0 and the world-space oxygen
 * gauge is removed. While powered, oxygen creates or destroys the gauge, with a gap between 95 and
 * 97. Initialization registers the oxygen listener, so no automatic refresh happens before it
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine.Events;

namespace MimeRia.Engine
{
    public class AlarmController : ControllerEngine
    {
        [SerializeField] private MeshRenderer Emissive;
        [SerializeField] private List<Light> lights;

        [SerializeField] FMODUnity.StudioEventEmitter EventEmiiter;
        [SerializeField] FMODUnity.StudioParameterTrigger Level0;
        [SerializeField] FMODUnity.StudioParameterTrigger Level1;
        [SerializeField] Animator BlinkAnimator;

        public EquilibrageValueFloat TresholdSuffocation;
        public EquilibrageValueFloat TresholdAlertOxygen;

        public CustomInt CurrentLevel;

        public Color NormalColor => Singleton<GlobalRef>.Access.ColorManager.AlertLvl0;

        public Color AlertColor => Singleton<GlobalRef>.Access.ColorManager.AlertLvl1;

        public Color DangerColor => Singleton<GlobalRef>.Access.ColorManager.AlertLvl2;

        public string RoomOxygen => RefRoom.Oxygen.Value.ToString("F1");

        /// <summary>
        /// Oxygen at or above both thresholds gives 0, below the alert threshold only gives 1, and
        /// below the suffocation threshold gives 2. With thresholds 20 and 60, oxygen 45 gives 1
        /// and oxygen 15 gives 2.
        /// </summary>
        public int AlarmLevel
        {
            get
            {
                if (RefRoom.Oxygen.Value >= TresholdSuffocation.Value)
                {
                    if (RefRoom.Oxygen.Value >= TresholdAlertOxygen.Value)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 2;
                }
            }
        }




        bool jaugeActive;
        UI_JaugeAlarmController _instanciedJauge;
        public GameObject prefabUIJauge;

        /// <summary>
        /// Only one gauge exists at a time; it is parented under the UIWorldManager transform and
        /// handed this controller.
        /// </summary>
        public void CreateJauge()
        {
            if (_instanciedJauge != null) return;
            else
            {
                _instanciedJauge =  Instantiate(prefabUIJauge, Singleton<UIWorldManager>.Access.transform).GetComponent<UI_JaugeAlarmController>();
                _instanciedJauge.Initialize(this);
            }
        }

        public void DestroyJauge()
        {
            if(_instanciedJauge == null) return;
            Destroy(_instanciedJauge.gameObject);
            _instanciedJauge = null;
        }
        
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame,dataManager);
            // A new game seeds the level from current oxygen; otherwise the stored CurrentLevel is
            // played back as it is.
            if(newGame) CurrentLevel.Value = AlarmLevel;
            SwitchAlarm(CurrentLevel.Value);
            RefRoom.Oxygen.RegisterEvent(RefreshAlertLvl);
            RefreshAlertLvl();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void OnShutDown(bool powerValue, bool oldValue = false)
        {
            base.OnShutDown(powerValue,oldValue);
            RefreshAlertLvl();
        }

        /// <summary>
        /// The parameters only match the oxygen change event and are never read; the level always
        /// comes from AlarmLevel.
        /// </summary>
        public void RefreshAlertLvl(float newValue = 0, float oldValue = 0)
        {
            if (!Singleton<StationManager>.Access.RefReactor.Power.Value)
            {
                DestroyJauge();
                CurrentLevel.Value = 0;
                SwitchAlarm(0);
                return;
            }

            // SwitchAlarm runs only when the level changes, so the animation is not restarted on
            // every oxygen tick.
            if(CurrentLevel.Value != AlarmLevel)
            {
                CurrentLevel.Value = AlarmLevel;
                SwitchAlarm(CurrentLevel.Value);
            }

            // Between 95 and 97 the gauge keeps its current state: falling to 96 from 98 leaves no
            // gauge, while rising to 96 from 90 keeps the existing one.
            if (RefRoom.Oxygen.Value < 95)
            {
                CreateJauge();
            }
            else if(RefRoom.Oxygen.Value > 97)
            {
                DestroyJauge();
            }
        }

        [Button]
        public void SwitchAlarm(int level)
        {
            // Without an animator, this component removes itself and leaves the sound parameter
            // untouched.
            if (BlinkAnimator == null)
            {
                Destroy(this);
                return;
            }
            // The first emitter parameter is 0 for level 1 and 1 for every other level, including
            // values outside 0 to 2, which change no animation.
            EventEmiiter.Params[0].Value = (level == 1) ? 0 : 1;
            switch (level)
            {
                case 0:
                    BlinkAnimator.CrossFade("alarm static", 0.0f);
                    break;
                case 1:
                    BlinkAnimator.CrossFade("Alarm blink lvl1", 0.0f);
                    break;
                case 2:
                    BlinkAnimator.CrossFade("Alarm blink lvl2", 0.0f);
                    break;
            }
        }
        
    }
    
}
