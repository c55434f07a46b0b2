// The "Game" scene's crew: the character prefab that CharacterManager instantiates and the survival
// pods (SurvivalPodManager) that wake the chosen survivors.
using System.Collections.Generic;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;

namespace Player
{
    public static partial class GameScene
    {
        public static SurvivalPodManager Pods;
        public static GameObject CharPrefab;

        /// <summary>The character prefab, the crew designs' blank models, and the three survival pods.</summary>
        public static void BuildCrew()
        {
            CharPrefab = CharacterPrefab();
            Transform crew = Managers.Find("CharacterManager");
            crew.GetComponent<CharacterManager>().CharPrefab = CharPrefab;
            foreach (DataManager.GameCharDataSave data in Singleton<DataManager>.Access.CharData)
            {
                CharacterModels(data.CharSO);
            }

            Pods = Make.Object<SurvivalPodManager>("SurvivalPodManager", World);
            Pods.FirstSurvivalPOD = Pod("SurvivalPod1", Pods.transform, new Vector3(20, 0, 10));
            // The second survivor's pod lies a short walk from the first, where the crash-landing left it.
            Pods.SecondSurvivalPOD = Pod("SurvivalPod2", Pods.transform, new Vector3(28, 0, 8));
            CapsuleO2Controller podPrefab = Make.Prefab(Pod("SurvivalPod", null, Vector3.zero));
            List<Transform> spots = new List<Transform>();
            for (int i = 0; i < 4; i++)
            {
                spots.Add(Make.Object("PodSpot" + i, Pods.transform).transform);
                spots[i].position = new Vector3(-30 + 20 * i, 0, 40);
            }
            Pods.Instances.Add(new SurvivalPodManager.Element { Prefab = podPrefab.gameObject, PossiblePositions = spots });
        }

        public static CapsuleO2Controller Pod(string name, Transform parent, Vector3 position)
        {
            CapsuleO2Controller pod = Interactable<CapsuleO2Controller>(name, parent, position);
            pod.Kind = INTERACTABLE.NONE;
            pod.NewCharEmplacement.localPosition = new Vector3(0, 0, 2);
            // The spot beside the pod where a character stands to inspect or open it.
            pod._entrance.localPosition = new Vector3(-1.5f, 0, 0);
            return pod;
        }

        /// <summary>The character as CharacterManager.CharPrefab: ControllerChar and the parts it reads.</summary>
        public static GameObject CharacterPrefab()
        {
            ControllerChar character = Make.Object<ControllerChar>("Character");
            GameObject go = character.gameObject;
            character._graphic = Make.Object("__Graphic__", go.transform).transform;
            // The prefab's character is alive: the HUD and the camera read the new member as soon as it is added.
            character.CharacterIsAlive.Value = true;
            character.CharAgent = go.AddComponent<NavMeshAgent>();
            character.AnimController = go.AddComponent<AnimCharController>();
            character.RefCharView = go.AddComponent<CharacterViewer>();
            Make.Set(character.RefCharView, "_controllerChar", character);
            CharacterListener listener = go.AddComponent<CharacterListener>();
            listener.ControllerChar = character;
            listener.CharViewer = character.RefCharView;
            go.AddComponent<JumpCharController>();
            go.AddComponent<ClimbCharControllerV2>();
            go.AddComponent<ClimbCharController>();
            go.AddComponent<BoxCollider>();
            Blanks(character, true);
            Host.Prefab(go);
            return go;
        }

        /// <summary>Blank models for a crew design that has none (its graphic, EVA and ragdoll prefabs are art).</summary>
        public static void CharacterModels(CharDesignData design)
        {
            if (design.GraphicPrefab != null)
            {
                return;
            }
            GameObject model = Make.Object("Model_" + design.name);
            model.AddComponent<Animator>();
            model.AddComponent<ApplyRMToChar>();
            Host.Prefab(model);
            design.GraphicPrefab = model;
            design.GraphicPrefabRagdoll = model;
            design.EvaPrefab = model;
            design.EvaPrefabRagdoll = model;
        }
    }
}
