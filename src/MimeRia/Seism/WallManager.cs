/*
 * Tracks damaged walls across the station and keeps the danger audio level and the breach
 * notification in step with them. The breach list is rebuilt from every installed room's walls on
 * each access. RefreshAll combines the danger level update and the notification update. It is
 * called after a new breach and after a quake ends. Quake damage arrives through
 * NewRandomWallBreach, and the seismic protector engines are animated through ActiveProtectorAnim.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using MELRONIA;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.HighDefinition;

namespace MimeRia.Seism
{
    public class WallManager : Singleton<WallManager>
    {
        public List<WallController> AllBreach
        {
            get
            {
                // Each access scans all walls again, so BreachNumber and AllBreach always reflect
                // the current state, at the cost of repeating the scan.
                return StationManager.Access.InstalledRooms.SelectMany(r => r.Walls).Where(wall => !wall.IsIntact).ToList();
            }
        }
        public int BreachNumber { get => AllBreach.Count(); }

        [SerializeField]
        public float BreachHeight;
        [SerializeField]
        public CustomInt NumberBreachAvoid;

        public float ProbaActivation { get => EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_WALL_DAMAGE_PROBA_ACTIVATION); }
        public System.Tuple<int, int> Power { get => EquilibrageManager.TwoValues<int, int>(BalancingKey.SYSTEMIC_WALL_DAMAGE_POWER); }

        [SerializeField]
        public Sprite BreachNotifSymbol;
        [SerializeField]
        public LocalizedString protector_Name;

        private NotificationController _refNotification;

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            if (!newGame)
            {
                // After loading, the breach notification is rebuilt after a 60-second delay.
                this.InstructionWithDelay(60, () =>
                {
                    RefreshNotification();
                });
            }
         }

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);
        }

        public void NewRandomWallBreach(float magnitude)
        {
            foreach (RoomController room in StationManager.Access.InstalledRooms)
            {
                // Each room rolls independently. The probability is a fraction scaled to percent.
                // With ProbaActivation 0.25, integer rolls 0 to 24 out of 0 to 99 pass, which is a
                // 25 % chance. The hit wall is picked at random, and the quake magnitude is used
                // as the damage.
                if (Random.Range(0, 100) < ProbaActivation * 100 && room.Walls.Count() > 0)
                {
                    room.Walls[Random.Range(0, room.Walls.Count)].RemoveLife(magnitude);
                }
            }
        }

        public void OnNewBreach(bool playSound = true)
        {
            foreach (ControllerChar character in CharacterManager.Access.GetAllCharAlive())
            {
                character.AddJaugeMentalHealth(Singleton<EquilibrageManager>.Access.GetValue<float>("TRIGGER_NEW_BREACH_STATION_MENTAL_HEALTH"), "NEW_BREACH_STATION");
            }

            List<ControllerChar> insideStationCharacter;
            insideStationCharacter = CharacterManager.Access.GetAllCharAlive().FindAll(s => s.InsideStation.Value == true);

            // In 30 % of cases, one random character inside the station voices a reaction.
            if(insideStationCharacter.Count > 0 && Random.Range(0,1f) < 0.3f)
            {
                ControllerChar associatedCharacter = insideStationCharacter[Random.Range(0, insideStationCharacter.Count)];
                Dialogues.Access.PlayCharacter(associatedCharacter, MELRONIA.CHAR_KEYS.DISASTER_REACTION);
            }
            // A new breach always resets the game speed to 1.
            Singleton<MimeRia.Clock.ClockController>.Access.SetGameSpeed(1);

            RefreshAll();
            if (playSound) Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.HUD_NOTIFICATION_BREACH);
        }

        public void RefreshAll()
        {
            RefreshDangerLevel();
            RefreshNotification();
        }

        public void RefreshDangerLevel()
        {
            FMOD.Studio.System studioSystem;
            // Danger level 2 means at least one breach. Otherwise the level is 1 while a quake
            // alert is pending and 0 when there is no alert.
            if (BreachNumber > 0)
            {
                studioSystem = RuntimeManager.StudioSystem;
                studioSystem.setParameterByName("parameter:/Logic/DangerLVL", 2);
            }
            else
            {
                studioSystem = RuntimeManager.StudioSystem;
                studioSystem.setParameterByName("parameter:/Logic/DangerLVL", SeismManager.Access.AlertNextSeism ? 1 : 0);
            }
        }

        [EasyButtons.Button]
        public void RefreshNotification()
        {
            // With no breaches, an existing notification is destroyed. Otherwise one is created
            // showing the breach count, with no time limit (-1), or its text is updated. Clicking
            // it moves the camera to the next breach.
            if(BreachNumber == 0)
            {
                if(_refNotification != null)
                {
                    NotificationManager.Access.DestroyNotification(_refNotification);
                }
            }
            else
            {

                if (_refNotification == null)
                {
                    _refNotification = NotificationManager.Access.NewNotification(-1, BreachNotifSymbol, null, () => { CenterCameraNextBreach(); }, $"{BreachNumber}", "", 1);
                }
                else
                {
                    _refNotification.RefreshNotifText($"{BreachNumber}");
                }
            }
        }

        private int _breachNumberCentering = 0;
        public void CenterCameraNextBreach()
        {
            _breachNumberCentering++;
            // The counter is incremented before use and wraps at the breach count. With three
            // breaches it cycles 1, 2, 0; with one breach it stays at 0.
            if (_breachNumberCentering >= BreachNumber)
            {
                _breachNumberCentering = 0;
            }

            CameraController.Access.CenterCamera(AllBreach[_breachNumberCentering].transform.position);
        }

        public void ActiveProtectorAnim(bool value)
        {
            foreach(RoomController r in StationManager.Access.InstalledRooms)
            {
                foreach(Slot.RoomSlot s in r.SlotsRoom)
                {
                    // Engines are identified by comparing their installed name with the translated
                    // protector name. The animation cross-fade runs with zero duration.
                    if(s.InstalledEngineName == protector_Name.Translate())
                    {
                        s.InstalledEngine.AnimatorRef.CrossFade(value ? "anim seism" : "defaut",0);
                    }
                }
            }
        }
    }
}
