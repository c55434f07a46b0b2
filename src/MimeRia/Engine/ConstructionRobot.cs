/*
 * Moves the robot's Calranex arm through a queue of steps, each a small state machine with
 * OnEnter, OnEachFrame, ConditionToExit and OnExit. InstructionsNewInstallation queues a roof
 * opening, yaw turns and single-axis moves toward a junction, then a construction step.
 * InstructionsEndInstallation, also used by CancelCurrentInstallation, queues the moves back to
 * the origin and a roof closing. UpdateCalranex drives only the head step: it either calls
 * OnEachFrame with deltaTime scaled by Speed or, once ConditionToExit holds, exits the step and
 * enters the next; Update calls it while AutoUpdate is on. A breakdown pushes a move and a breaked
 * step to the front of the queue, and a timed repair action later removes the front step and sends
 * the arm to the current build point. Save stores the step count and each step's custom values,
 * and Initialization rebuilds the list from them.
 */
using System;
using System.Collections.Generic;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

namespace MimeRia.Engine
{
    public class ConstructionRobot : ControllerEngine
    {
        #region Reference General

        [GroupBox("ref", true, "MAGGIE | REFERENCE")]
        public ControllerConstructor refConstructor;

        [GroupBox("ref")]
        public Animator RoofAnimator;
        [GroupBox("ref")]
        public Animator BaseCalranexAnimator;
        [GroupBox("ref")]
        public GameObject Calranex;
        #endregion
        #region Reference Game Design

        [GroupBox("gd", true, "MAGGIE | GAME DESIGN")]
        public float Speed;
        [GroupBox("gd")]
        public float RangeRoofCalranex = 0.165f;
        #endregion
        #region Equilibrage
        EquilibrageValueFloat ReparationLength = new EquilibrageValueFloat("ACTION_CALRANEX_REPARATION_LENGTH");
        EquilibrageValueSkill ReparationSkill = new EquilibrageValueSkill("ACTION_CALRANEX_REPARATION_SKILL");
        EquilibrageValueFloat ReparationSkillImpact = new EquilibrageValueFloat("ACTION_CALRANEX_REPARATION_SKILL_IMPACT");
        EquilibrageValueFloat ReparationCost = new EquilibrageValueFloat("ACTION_CALRANEX_REPARATION_COST_RESSOURCE_1");
        EquilibrageValueFloat ReparationRessource = new EquilibrageValueFloat("ACTION_CALRANEX_REPARATION_COST_RESSOURCE_1");
        #endregion

        #region Calranex States
        [GroupBox("CALRANEX | DATA", true)]
        public List<CalranexInstruction> CalranexInstructions = new List<CalranexInstruction>();
        [Serializable]
        public class CalranexInstruction
        {
            public ConstructionRobot Ref;
            public enum CalranexInstruc { rotation, translationBreaked, construction, closeRoof, OpenRoof, translateX, translateZ, breaked }
            /// <summary>
            /// The kind of step is read from EnumIndex, so it is saved and loaded together with the
            /// step's other custom values.
            /// </summary>
            public CalranexInstruc Instruction { get { return (CalranexInstruc)EnumIndex.Value; } }

            public void SetInstruction(CalranexInstruc instruction)
            {
                EnumIndex.Value = (int)instruction;
            }

            public CustomInt EnumIndex = new CustomInt(0);
            /// <summary>
            /// Used as the lerp factor. Vector3.Lerp and Quaternion.Lerp clamp it to 0..1, so once
            /// Time passes 1 the arm stays on its end value.
            /// </summary>
            public CustomFloat Time = new CustomFloat(0);
            /// <summary>
            /// Meaning depends on the kind of step: rotation reads x as a yaw in degrees,
            /// translateX reads x, translateZ reads z, translationBreaked reads x and z, and the
            /// other kinds ignore it.
            /// </summary>
            public CustomVec3 Target = new CustomVec3(Vector3.zero);
            public CustomVec3 LerpStart = new CustomVec3(Vector3.zero);
            public CustomQuaternion LerpStartA = new CustomQuaternion(Quaternion.identity);
            /// <summary>
            /// A world-space end point for the construction step, with y kept at the arm's height
            /// when the step is entered.
            /// </summary>
            public CustomVec3 LerpEndConstruction = new CustomVec3(Vector3.zero);
            /// <summary>
            /// Ref must be set here, because every state callback reaches the robot, its animators
            /// and its Calranex transform through it.
            /// </summary>
            public CalranexInstruction(CalranexInstruc instruction, Vector3 target, ConstructionRobot @ref)
            {
                SetInstruction(instruction);
                Target.Value = target;
                Ref = @ref;
            }

            #region Custom Class (State Machine) 

            // Evenement n°3
            // Appelé à l'entrée dans l'état
            public void OnEnter()
            {
                Time.Value = 0;
                // Each start pose is read from the arm when the step becomes the head. A step that
                // becomes the head again after being interrupted therefore restarts its lerp from
                // where the arm is at that moment.
                switch (Instruction)
                {
                    case CalranexInstruc.translateX:
                        LerpStart.Value = Ref.Calranex.transform.localPosition;
                        break;
                    case CalranexInstruc.translateZ:
                        LerpStart.Value = Ref.Calranex.transform.localPosition;
                        break;
                    case CalranexInstruc.rotation:
                        LerpStartA.Value = Ref.Calranex.transform.localRotation;
                        break;
                    case CalranexInstruc.closeRoof:
                        Ref.RoofAnimator.CrossFade("CloseRoof", 0);
                        Ref.MonterMaggie(false);
                        break;
                    case CalranexInstruc.OpenRoof:
                        Ref.RoofAnimator.CrossFade("OpenRoof", 0);
                        Ref.MonterMaggie(true);
                        if (!CameraData.Access.DisplayInside.Value)
                            Ref.GetComponent<MaggieViewer>().OnDisplayInside(false, false);
                        break;
                    case CalranexInstruc.construction:
                        LerpStart.Value = Ref.Calranex.transform.position;
                        // ConstructionEnd is used in world units here, without the /100 applied by
                        // the local moves, because this step moves transform.position.
                        LerpEndConstruction.Value = new Vector3(Ref.refConstructor.ConstructionEnd.x, Ref.Calranex.transform.position.y, Ref.refConstructor.ConstructionEnd.z);
                        Ref.GetComponent<Animator>().CrossFade("Ouverture_des_bras", 0);
                        break;
                    case CalranexInstruc.translationBreaked:

                        // The break animation starts here only when a breaked step waits right
                        // behind this move. BreakCalranex inserts breaked first and then this step
                        // ahead of it, which makes that order true.
                        if (Ref.CalranexInstructions.Count >= 2 && Ref.CalranexInstructions[1].Instruction == CalranexInstruc.breaked)
                        {
                            Ref.GetComponent<Animator>().CrossFade("En_panne_lancement", 0);
                        }

                        LerpStart.Value = Ref.Calranex.transform.localPosition;
                        // Lets Update drive this move even when no constructor calls
                        // UpdateCalranex. OnExit turns it off again.
                        Ref.AutoUpdate = true;
                        break;
                    case CalranexInstruc.breaked:
                        Ref.AddRemoveIcon(true);
                        Ref.GetComponent<Animator>().CrossFade("En_panne_lancement", 0);
                        break;
                    default:
                        break;
                }

            }
            // Evenement n°4
            // Appelé lorsque la fonction ConditionToExit() renvoie true 
            public void OnExit()
            {
                switch (Instruction)
                {
                    case CalranexInstruc.rotation:
                        break;
                    case CalranexInstruc.translationBreaked:
                        Ref.AutoUpdate = false;
                        break;
                    case CalranexInstruc.construction:
                        // Hands the queue to Update, so the return trip queued after the
                        // construction step runs on its own.
                        Ref.AutoUpdate = true;
                        Ref.GetComponent<Animator>().CrossFade("fermeture_des_bras", 0);
                        break;
                    case CalranexInstruc.breaked:
                        Ref.GetComponent<Animator>().CrossFade("En_panne_fin", 0);
                        Ref.AddRemoveIcon(false);
                        break;
                    case CalranexInstruc.closeRoof:
                        // closeRoof is queued last by InstructionsEndInstallation, so leaving it
                        // stops Update from stepping a queue that is empty.
                        Ref.AutoUpdate = false;
                        break;
                    case CalranexInstruc.OpenRoof:
                        break;
                    default:
                        break;
                }
            }

            // Evenement n°2
            // Appelé à chaque Update() du MonoBehaviour principal
            public void OnEachFrame(float deltaTime, ControllerConstructor constructor)
            {
                // Returns without advancing Time while the arm is inside RangeRoofCalranex and the
                // roof is not yet in OpenRoofIdle, so the step waits for the roof.
                if (!Ref.CheckRoofStatut())
                    return;

                Time.Value += deltaTime;
                switch (Instruction)
                {
                    case CalranexInstruc.translateX:
                        // Only x moves toward the target. y and z stay at the values recorded in
                        // OnEnter.
                        Ref.Calranex.transform.localPosition = Vector3.Lerp(LerpStart.Value, new Vector3(Target.Value.x, LerpStart.Value.y, LerpStart.Value.z), Time.Value);
                        break;
                    case CalranexInstruc.translateZ:
                        Ref.Calranex.transform.localPosition = Vector3.Lerp(LerpStart.Value, new Vector3(LerpStart.Value.x, LerpStart.Value.y, Target.Value.z), Time.Value);
                        break;
                    case CalranexInstruc.translationBreaked:
                        // y is read again every frame, so this move never changes the arm's
                        // height.
                        Ref.Calranex.transform.localPosition = Vector3.Lerp(LerpStart.Value, new Vector3(Target.Value.x, Ref.Calranex.transform.localPosition.y, Target.Value.z), Time.Value);
                        break;
                    case CalranexInstruc.rotation:
                        Ref.Calranex.transform.localRotation = Quaternion.Lerp(LerpStartA.Value, Quaternion.Euler(0, Target.Value.x, 0), Time.Value);
                        break;
                    case CalranexInstruc.construction:
                        // InstallProgression is a percentage. At 40, the arm sits 0.4 of the way
                        // from LerpStart to LerpEndConstruction.
                        Ref.Calranex.transform.position = Vector3.Lerp(LerpStart.Value, LerpEndConstruction.Value, Ref.refConstructor.InstallProgression.Value / 100);
                        // The chance per frame is about deltaTime / frequencePchhhhBras. With a
                        // frequency of 2 and a deltaTime of 0.02, the range is 0..100 and values
                        // under 1 come about 1% of the time; at 50 frames a second that gives one
                        // puff about every 2 seconds.
                        if (UnityEngine.Random.Range(0, Ref.frequencePchhhhBras / Ref.CurrentDeltaTime) < 1)
                            Ref.RandomPchhhhBras.Play();
                        break;
                    default:
                        break;
                }
            }

            // Condition lancer l'evenement n°4
            public bool ConditionToExit()
            {
                switch (Instruction)
                {
                    case CalranexInstruc.rotation:
                        // Only yaw is compared, and Quaternion.Angle makes 270 and -90 degrees
                        // count as the same angle.
                        return Quaternion.Angle(Quaternion.Euler(0, Ref.Calranex.transform.localEulerAngles.y, 0), Quaternion.Euler(0, Target.Value.x, 0)) < 0.1f;
                    case CalranexInstruc.translationBreaked:
                        // Vector3 == allows 1e-5, as Lerp from any start may stop a float step short
                        // of the target.
                        return Ref.Calranex.transform.localPosition == new Vector3(Target.Value.x, Ref.Calranex.transform.localPosition.y, Target.Value.z);
                    case CalranexInstruc.translateX:
                        // This is an exact float comparison against the target x, which was
                        // divided by 100 when the step was queued.
                        return Ref.Calranex.transform.localPosition.x == Target.Value.x;
                    case CalranexInstruc.translateZ:
                        return Ref.Calranex.transform.localPosition.z == Target.Value.z;
                    case CalranexInstruc.construction:
                        // A construction step ends only when the constructor's InstallProgression
                        // reads -1.
                        return Ref.refConstructor.InstallProgression.Value == -1;
                    case CalranexInstruc.closeRoof:
                        // UpdateCalranex tests this condition before calling OnEachFrame. The step
                        // therefore leaves in the frame the roof reaches CloseRoofIdle, before
                        // CheckRoofStatut could open the roof again.
                        return Ref.RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("CloseRoofIdle");
                    case CalranexInstruc.OpenRoof:
                        return Ref.RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenRoofIdle");
                    // A breaked step never meets an exit condition. It leaves the queue only
                    // through RemoveFirstState in BreakCalranex(false) or through
                    // CancelCurrentInstallation.
                    default:
                        return false;
                }
            }



            #endregion
        }
        #endregion

        public void MonterMaggie(bool value)
        {
            // true plays monter_calranex and false plays descendre_calranex. OpenRoof and
            // closeRoof call this when they are entered.
            BaseCalranexAnimator.CrossFade(value ? "monter_calranex" : "descendre_calranex", 0);
        }

        #region Notification & VFX

        [GroupBox("ref")]
        public Sprite ReparationIcon;

        [Space(10)]
        [Header("Reparation")]
        [GroupBox("ref")]
        public UnityEngine.Localization.LocalizedString RepearCalranex;

        [Space(10)]
        [Header("Icone UI")]
        [GroupBox("ref")]
        public Sprite SymbolIcone;
        [GroupBox("ref")]
        public UnityEngine.Localization.LocalizedString TooltipIconNormal;
        [GroupBox("ref")]
        public UnityEngine.Localization.LocalizedString ToolTipIconBreak;

        /// <summary>
        /// Holds at most one icon, because AddRemoveIcon destroys the current icon before it makes
        /// a new one.
        /// </summary>
        UI_IconeWorld _refIcone;

        [Space(10)]
        [Header("Notification")]
        NotificationController _breakNotif;

        [Space(10)]
        [Header("VFX")]
        [GroupBox("ref")]
        public List<GameObject> VFXpanne;

        public List<VisualEffect> pchhhhBras;

        /// <summary>
        /// Mean number of seconds between random arm puffs during construction; see the worked
        /// number in OnEachFrame.
        /// </summary>
        public float frequencePchhhhBras;

        /// <summary>
        /// When true, Update steps the queue with no constructor. The OnEnter and OnExit of the
        /// steps switch it on and off.
        /// </summary>
        public bool AutoUpdate;

        /// <summary>
        /// Picks a uniform index with the int Random.Range, whose upper bound is excluded.
        /// pchhhhBras must not be empty while construction runs.
        /// </summary>
        public VisualEffect RandomPchhhhBras { get { return pchhhhBras[UnityEngine.Random.Range(0, pchhhhBras.Count)]; } }

        /// <summary>
        /// Stays true while translationBreaked is the head, which includes the move to the build
        /// point after a repair.
        /// </summary>
        public bool IsBreaked { get { return CalranexInstructions.Count > 0 && (CalranexInstructions[0].Instruction == CalranexInstruction.CalranexInstruc.breaked || CalranexInstructions[0].Instruction == CalranexInstruction.CalranexInstruc.translationBreaked); } }
        /// <summary>
        /// True whenever any step is queued, including breaked.
        /// </summary>
        public bool IsOutside { get { return CalranexInstructions.Count > 0; } }

        [GroupBox("ref")]
        public CameraController CamController;

        #endregion

        #region Init & Save

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            if (!newGame)
            {
                // Save wrote the step count under InstructionNb. The same number of placeholder
                // rotation steps is queued, so the list has one item per saved step before
                // InitializeCustomVarInListClass runs on it. The first placeholder becomes the
                // head, so AddNewState enters it.
                int nb = LoadProperty<int>("InstructionNb");

                for (int i = 0; i < nb; i++)
                {
                    AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.rotation, Vector3.zero, this));
                }

                InitializeCustomVarInListClass(newGame, ref CalranexInstructions);
            }

            // The notification and icon are not saved, so a loaded broken robot gets them again
            // here, with the icon in red.
            if (IsBreaked)
            {
                _breakNotif = Singleton<NotificationManager>.Access.NewNotification(-1, EngineSymbol,null, () =>
                {
                    CamController.CenterCamera(this.transform.position, true, true);
                }, "");

                AddRemoveIcon(true);
                _refIcone.ChangeBackgroundColor(UnityEngine.Color.red);
            }
        }

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);

            // Initialization reads this count to rebuild the list before loading each step's
            // values.
            SaveProperty<int>(CalranexInstructions.Count, "InstructionNb");

            SaveCustomVarInListClass(CalranexInstructions);
        }
        #endregion

        private void Update()
        {
            // While AutoUpdate is on, the robot steps its own queue each frame with no
            // constructor. Otherwise the constructor is expected to call UpdateCalranex.
            if (AutoUpdate)
                UpdateCalranex(0, null);
        }

        #region Action


        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            List<ActionButton> toReturn = base.AvailableButton(character, actionTarget);

            if (IsBreaked)
            {
                // The availability lambda checks IsBreaked again each time it runs. The index 0
                // passed to SetStateByIndex is the one that PossibleActionByIndex answers with the
                // repair sequence.
                toReturn.Add(new ActionButton(RepearCalranex.Translate(), character, actionTarget, () => { return IsBreaked; }, null, SetStateByIndex(character, 0), SKILL.NONE));
            }

            return toReturn;
        }


        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            if (index == 0)
            {
                List<CharAction> toReturn = new List<CharAction>();

                // The character walks to the entrance first. The timed repair runs after that and
                // ends by calling BreakCalranex(false).
                toReturn.Add(character.MoveToSomeWhere(character, Entrance.position));
                // The repair length is adjusted by the character's skill through
                // ModifiedActionLength. Any index other than 0 gets an empty list.
                toReturn.Add(TriggerAction(character, character.ModifiedActionLength(ReparationLength.Value, ReparationSkill.Value, ReparationSkillImpact.Value), () => { BreakCalranex(false); }, ReparationIcon, ReparationSkill.Value, ACTION.REPARATION));

                return toReturn;
            }
            return new List<CharAction>();
        }

        #endregion

        public void AddRemoveIcon(bool value)
        {
            // Any existing icon is removed first, so calling this with false clears the icon and
            // calling it with true replaces it.
            if (_refIcone != null)
                Destroy(_refIcone.gameObject);

            if (value)
            {

                // Creates a danger icon 4 units above the robot. Clicking it opens this robot's
                // action menu, which is where the repair button appears.
                _refIcone = UIWorldManager.Access.NewIconDanger(transform, SymbolIcone, new Vector3(0, 4, 0), null, null, null, null, () =>
                {
                    Singleton<UiManager>.Access.OpenActionMenu(this);
                });
            }
        }

        #region Calranex Controller
        public void CancelCurrentInstallation()
        {
            if (CalranexInstructions.Count == 0)
                return;

            // A breaked head is not exited, so its animation and icon stay in place.
            if (CalranexInstructions[0].Instruction != CalranexInstruction.CalranexInstruc.breaked)
                CalranexInstructions[0].OnExit();

            // Only breaked steps survive. If the robot is broken, the return trip queued below
            // waits behind the breaked step until it is repaired.
            CalranexInstructions.RemoveAll((CalranexInstruction s) => { return s.Instruction != CalranexInstruction.CalranexInstruc.breaked; });

            if (!IsBreaked)
                AutoUpdate = true;
            // The return moves are computed from where the arm is now.
            InstructionsEndInstallation();
        }


        /// <summary>
        /// BREAK
        /// </summary>
        /// <param name="value"></param>
        [EasyButtons.Button]
        public void BreakCalranex(bool value)
        {
            // Switches the breakdown effects on when the robot breaks and off when it is repaired.
            foreach (var item in VFXpanne)
            {
                item.SetActive(value);
            }

            if (value)
            {
                MELRONIA.Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.HUD_NOTIFICATION_MAGGIE_NEED_REPAIR);

                // triggerExit is false, so the interrupted head gets no OnExit and stays queued
                // behind. breaked is inserted first and translationBreaked is then placed ahead of
                // it, so that OnEnter of translationBreaked finds breaked at index 1.
                AddNewStateFirstPosition(new CalranexInstruction(CalranexInstruction.CalranexInstruc.breaked, new Vector3(0, 0, 0), this), false);
                // The arm goes back to ConstructionStart, converted to local units by the /100.
                AddNewStateFirstPosition(new CalranexInstruction(CalranexInstruction.CalranexInstruc.translationBreaked, refConstructor.ConstructionStart / 100, this), false);
                _breakNotif = Singleton<NotificationManager>.Access.NewNotification(-1, EngineSymbol, null, () => { CamController.CenterCamera(this.transform.position,true,true); }, "");

                // The icon used here was created by AddRemoveIcon in OnEnter of the breaked step.
                _refIcone.ChangeBackgroundColor(UnityEngine.Color.red);
            }
            else
            {
                Singleton<NotificationManager>.Access.DestroyNotification(_breakNotif);

                // Exits and removes the front step. When the front step is breaked, its OnExit
                // plays En_panne_fin and removes the icon.
                RemoveFirstState();
                // Example: with ConstructionStart (0,0,200), ConstructionEnd (0,0,600) and
                // progress 25, the point is (0,0,300), and after the /100 the move targets
                // (0,0,3).
                Vector3 target = Vector3.Lerp(refConstructor.ConstructionStart, refConstructor.ConstructionEnd, refConstructor.InstallProgression.Value / 100);
                AddNewStateFirstPosition(new CalranexInstruction(CalranexInstruction.CalranexInstruc.translationBreaked, target / 100, this));
                _refIcone.ChangeBackgroundColor(UnityEngine.Color.grey);
            }


            // With value true the queue holds at least two steps at this point, so this branch
            // only applies after a repair that leaves the inserted move as the only step.
            if (CalranexInstructions.Count == 1)
                CalranexInstructions[0].OnEnter();
        }


        /// <summary>
        /// Update the State Machine (Calranex instructions) of the Contruct Robot
        /// </summary>
        /// <param name="installProgress">Avancée de la construction</param>
        /// <param name="constructor">Reference du Constructeur</param>
        public void UpdateCalranex(float installProgress, ControllerConstructor constructor)
        {
            if (CalranexInstructions.Count == 0)
                return;

            // Makes at most one transition per call. A newly entered head gets its first
            // OnEachFrame on the next call, so the frame of a transition has no movement.
            if (CalranexInstructions[0].ConditionToExit())
            {
                CalranexInstructions[0].OnExit();

                CalranexInstructions.RemoveAt(0);

                if (CalranexInstructions.Count != 0)
                    CalranexInstructions[0].OnEnter();
            }
            else
                CalranexInstructions[0].OnEachFrame(UnityEngine.Time.deltaTime * Speed, constructor);
        }


        /// <summary>
        /// Instructions de MAGGIE : Nouvelle Construction
        /// </summary>
        public void InstructionsNewInstallation(ConstructibleRoom.RoomJonction jonction)
        {
            // Every turn and move below is worked out now from the arm's current world position,
            // not from where earlier queued steps will leave it.
            var targetPos = jonction.JunctionPosition();

            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.OpenRoof, Vector3.zero, this));

            // The axis with the larger magnitude is travelled first. An axis with a magnitude of
            // 0.01 or less gets no turn and no move.
            if (Mathf.Abs(targetPos.x) > Mathf.Abs(targetPos.z))
            {
                if (Mathf.Abs(targetPos.x) > 0.01f)
                {
                    // If the arm is past the target on x, it faces 0 degrees (mx); otherwise it
                    // faces 180 (x).
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.x > targetPos.x ? Coordinate.mx : Coordinate.x));
                    TranslateCalranexX(targetPos.x);
                }

                if (Mathf.Abs(targetPos.z) > 0.01f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.z > targetPos.z ? Coordinate.mz : Coordinate.z));
                    TranslateCalranexZ(targetPos.z);
                }
            }
            else
            {
                if (Mathf.Abs(targetPos.z) > 0.01f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.z > targetPos.z ? Coordinate.mz : Coordinate.z));
                    TranslateCalranexZ(targetPos.z);
                }

                if (Mathf.Abs(targetPos.x) > 0.01f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.x > targetPos.x ? Coordinate.mx : Coordinate.x));
                    TranslateCalranexX(targetPos.x);
                }
            }

            // Queued last, so construction starts only after every approach step has finished.
            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.construction, Vector3.zero, this));
        }

        /// <summary>
        /// Fin de construction = Retour a sa position inital
        /// </summary>
        public void InstructionsEndInstallation()
        {
            // The leg order is the reverse of the one in InstructionsNewInstallation: when x is
            // larger, z is undone first, so the arm retraces its outward path.
            if (Mathf.Abs(Calranex.transform.position.x) > Mathf.Abs(Calranex.transform.position.z))
            {
                if (Mathf.Abs(Calranex.transform.position.z) > 0.001f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.z > 0 ? Coordinate.mz : Coordinate.z));
                    TranslateCalranexZ(0);
                }

                if (Mathf.Abs(Calranex.transform.position.x) > 0.001f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.x > 0 ? Coordinate.mx : Coordinate.x));
                    TranslateCalranexX(0);
                }
            }
            else
            {
                if (Mathf.Abs(Calranex.transform.position.x) > 0.001f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.x > 0 ? Coordinate.mx : Coordinate.x));
                    TranslateCalranexX(0);
                }

                if (Mathf.Abs(Calranex.transform.position.z) > 0.001f)
                {
                    RotateCalranex(GetCalranexRotation(Calranex.transform.position.z > 0 ? Coordinate.mz : Coordinate.z));
                    TranslateCalranexZ(0);
                }
            }

            // Closing the roof is the final step, and its OnExit turns AutoUpdate off.
            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.closeRoof, Vector3.zero, this));
        }

        private void AddNewState(CalranexInstruction state)
        {
            CalranexInstructions.Add(state);

            // Only a step that becomes the head is entered; steps queued behind it wait for
            // UpdateCalranex.
            if (CalranexInstructions.Count == 1)
                CalranexInstructions[0].OnEnter();
        }

        private void AddNewStateFirstPosition(CalranexInstruction state, bool triggerExit = true)
        {
            // With triggerExit true, the head being pushed back is exited first. When it reaches
            // the front again, UpdateCalranex enters it again.
            if (triggerExit && CalranexInstructions.Count > 0)
                CalranexInstructions[0].OnExit();

            CalranexInstructions.Insert(0, state);

            // The new head is always entered, whatever triggerExit was.
            CalranexInstructions[0].OnEnter();
        }
        private void RemoveFirstState()
        {
            // Requires at least one queued step; on an empty list, index 0 throws.
            CalranexInstructions[0].OnExit();
            CalranexInstructions.RemoveAt(0); ;
        }

        private void RotateCalranex(float targetX)
        {
            // The yaw in degrees is carried in Target.x.
            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.rotation, new Vector3(targetX, 0, 0), this));
        }

        private void TranslateCalranexX(float targetX)
        {
            // Targets are divided by 100 to turn world coordinates into Calranex's local scale; 250
            // becomes 2.5.
            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.translateX, new Vector3(targetX / 100, 0, 0), this));
        }
        private void TranslateCalranexZ(float targetZ)
        {
            // Like TranslateCalranexX, the world target is divided by 100, so 40 becomes 0.4.
            AddNewState(new CalranexInstruction(CalranexInstruction.CalranexInstruc.translateZ, new Vector3(0, 0, targetZ / 100), this));
        }

        /// <summary>
        /// Maps a direction to a yaw about y: mx gives 0, x gives 180, mz gives -90 and z gives 90.
        /// </summary>
        private float GetCalranexRotation(Coordinate direction)
        {
            switch (direction)
            {
                case Coordinate.mx:
                    return 0;
                case Coordinate.x:
                    return 180;
                case Coordinate.mz:
                    return -90;
                case Coordinate.z:
                    return 90;
                default:
                    break;
            }

            // Any other direction gives a yaw of 0.
            return 0;
        }
        public bool CheckRoofStatut()
        {
            // The arm (Calranex) outside the range on either axis: an open roof is closed. Exactly
            // at RangeRoofCalranex, neither branch runs.
            if (Mathf.Abs(Calranex.transform.localPosition.x) > RangeRoofCalranex || Mathf.Abs(Calranex.transform.localPosition.z) > RangeRoofCalranex)
            {
                if (RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenRoofIdle"))
                    RoofAnimator.CrossFade("CloseRoof", 0);

            }
            if (Mathf.Abs(Calranex.transform.localPosition.x) < RangeRoofCalranex && Mathf.Abs(Calranex.transform.localPosition.z) < RangeRoofCalranex)
            {
                if (RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("CloseRoofIdle"))
                    RoofAnimator.CrossFade("OpenRoof", 0);

                // Returns false only when the arm is inside the range on both axes and the roof is
                // not in OpenRoofIdle. In every other case, OnEachFrame goes on.
                if (!RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenRoofIdle"))
                    return false;
            }
            return true;
        }
        #endregion
        #region Editor Control
        /// <summary>
        /// Read by the construction step when it rolls for a random puff.
        /// </summary>
        public float CurrentDeltaTime { get { return UnityEngine.Time.deltaTime; } }



        #endregion
    }
}
