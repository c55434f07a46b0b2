// The "Game" scene's station systems around the reactor: the hub's oxygen alarm (AlarmController)
// with its hover tooltip (TooltipsAlarme) and the gauge prefab it shows above itself while the
// room's oxygen is low (UI_JaugeAlarmController); the reactor's hover tooltip (TooltipsReactor)
// and its scene events (EventDefautEngine: the hub's lights follow the reactor's power); the
// seismic suppressor (ControllerProtector) installed in a slot of the hub; the hub's ladder to the
// roof (LadderController, installed with the room) under its roof hatch (LadderTrapController).
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The alarm, the reactor's tooltip and events, the suppressor, the ladder; runs after BuildStation and BuildMachines.</summary>
        public static void BuildAlarms()
        {
            BuildOxygenAlarm();
            BuildReactorEvents();
            BuildSeismicSuppressor();
            BuildLadder();
        }

        /// <summary>
        /// The hub's oxygen alarm on its wall: its thresholds from the balancing data (alert below
        /// the oxygen gauge's alert threshold, danger below the suffocation threshold), its blinking
        /// animator, its sound emitter with the level parameter, and the gauge prefab it shows.
        /// </summary>
        public static void BuildOxygenAlarm()
        {
            UI_JaugeAlarmController gauge = Make.Ui<UI_JaugeAlarmController>("AlarmGauge", null);
            gauge.Jauge = Make.Ui<Image>("Fill", gauge.transform);
            gauge.TextPercent = Make.Text("Percent", gauge.transform);
            Make.Prefab(gauge);

            GameObject alarmObject = Make.Object("Alarm", Hub.transform);
            alarmObject.transform.localPosition = new Vector3(0, 2.5f, -7.5f);
            alarmObject.AddComponent<BoxCollider>();
            FMODUnity.StudioEventEmitter emitter = alarmObject.AddComponent<FMODUnity.StudioEventEmitter>();
            emitter.Event = "event:/UI/V2/AlarmDanger";
            emitter.Params = new[] { new FMODUnity.ParamRef { Name = "Level", Value = 1 } };
            AlarmController alarm = alarmObject.AddComponent<AlarmController>();
            alarm.Kind = INTERACTABLE.ALARM;
            alarm.TresholdAlertOxygen = new EquilibrageValueFloat("JAUGE_OXYGEN_ALERT_TRESHOLD");
            alarm.TresholdSuffocation = new EquilibrageValueFloat("BUFF_SUFFOCATING_TRESHOLD");
            alarm.prefabUIJauge = gauge.gameObject;
            Make.Set(alarm, "EventEmiiter", emitter);
            Make.Set(alarm, "BlinkAnimator", alarmObject.AddComponent<Animator>());
            Blanks(alarm, true);
            TooltipsAlarme tip = alarmObject.AddComponent<TooltipsAlarme>();
            tip.ConcentrationOxyg = Loc("Tooltips", "ALARM_OXYGEN_CONCENTRATION");
        }

        /// <summary>
        /// The reactor (built with the hub) is of its kind and installed; its hover tooltip tells its state; its scene
        /// events switch the hub's lights with its power (off at the start of a new game).
        /// </summary>
        public static void BuildReactorEvents()
        {
            ControllerGenerator reactor = Station.RefReactor;
            reactor.Kind = INTERACTABLE.REACTOR;
            reactor.Installation.InitialValue = 100;
            reactor.gameObject.AddComponent<TooltipsReactor>();

            GameObject lights = Make.Object("HubLights", Hub.transform);
            lights.AddComponent<Light>();
            lights.SetActive(false);
            EventDefautEngine events = reactor.gameObject.AddComponent<EventDefautEngine>();
            Make.Set(events, "_refController", reactor);
            events._events.Add(SceneEvent(EventDefautEngine.EventType.On, () => lights.SetActive(true)));
            events._events.Add(SceneEvent(EventDefautEngine.EventType.Off, () => lights.SetActive(false)));
        }

        /// <summary>One scene event of an EventDefautEngine, wired to its callback.</summary>
        private static EventEngine SceneEvent(EventDefautEngine.EventType type, UnityEngine.Events.UnityAction callback)
        {
            EventEngine e = new EventEngine { Type = type, Event = new UnityEngine.Events.UnityEvent() };
            e.Event.AddListener(callback);
            return e;
        }

        /// <summary>The seismic suppressor that a new game finds installed in the hub: it lessens the damage quakes do to the hub's walls.</summary>
        public static void BuildSeismicSuppressor()
        {
            ControllerProtector suppressor = EngineTooltip(Machine<ControllerProtector>("SeismicSuppressor", INTERACTABLE.SEISMIC_SUPPRESSOR, UPGRADE.ENHANCED_PROTECTION));
            Slot(Hub, "SlotSuppressor", new Vector3(2.5f, 0, 2.5f), suppressor);
        }

        /// <summary>
        /// The hub's ladder, installed with the room, and the hatch in the hub's roof above it (its
        /// collider on the roof layer that the ladder looks up through): the hatch shows its decal and
        /// spot once the ladder has found it; the ladder's line of climb runs from the floor to the roof.
        /// </summary>
        public static void BuildLadder()
        {
            Vector3 foot = new Vector3(-2.5f, 0, 2.5f);
            LadderTrapController hatch = Make.Object<LadderTrapController>("LadderHatch", Hub.transform);
            hatch.transform.localPosition = foot + new Vector3(0, 4, 0);
            GameObject lid = Make.Object("Lid", hatch.transform);
            lid.layer = LayerMask.NameToLayer("Roof");
            lid.AddComponent<BoxCollider>();
            hatch.RefHL.Add(lid.AddComponent<MeshRenderer>());
            hatch._animator = hatch.gameObject.AddComponent<Animator>();
            Blanks(hatch, true);

            GameObject ladderObject = Make.Object("Ladder", Hub.transform);
            ladderObject.transform.localPosition = foot;
            ladderObject.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
            ladderObject.AddComponent<HighLightInteractable>();
            LadderController ladder = ladderObject.AddComponent<LadderController>();
            ladder.Kind = INTERACTABLE.LADDER;
            ladder.Roof = LayerMask.GetMask("Roof");
            Blanks(ladder, true);
            ((Transform)Make.Get(ladder, "EntranceIn")).localPosition = new Vector3(0, 0, 1);
            ((Transform)Make.Get(ladder, "EntranceRoof")).localPosition = new Vector3(0, 4.5f, 1);
            for (int i = 0; i < 3; i++)
            {
                Transform point = Make.Object("LinePoint" + i, ladder.transform).transform;
                point.localPosition = new Vector3(0, i * 2.5f, 0);
                ladder.AnimationLine.Add(point);
            }
            Hub.EngineInstalledWithRoom.Add(ladder);
        }
    }
}
