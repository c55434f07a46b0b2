/*
 * A rubble engine that blocks navigation until a character clears it with an explosive. The action
 * button needs an explosive in the character's inventory. The action walks the character to the
 * nearest valid entrance and then advances ExcavationProgression, a percentage, every tick until
 * it reaches 100. At 100 the explosive is consumed and TurnOff removes the rubble's graphic,
 * navigation obstacle and collider. Saved progress of 100 turns the rubble off on load without the
 * explosion.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.VFX;

namespace MimeRia.TerrainEvent
{
    public class EbouliController : ControllerEngine
    {
        [SerializeField] public NavMeshObstacle RefObstacle;
        [SerializeField] public List<Transform> EbouliEntrances;
        [SerializeField] public Sprite SymbolExcavation;
        [Space(20), Header("real time data"),SerializeField] public CustomFloat ExcavationProgression;
        private EquilibrageValueFloat ExcavationLength = new EquilibrageValueFloat("ACTION_ROCK_CLEAR_LENGTH");
        public VisualEffect Explosion;

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            // The progress value is clamped to exactly 100 when finished, so equality is enough to
            // detect rubble that was already cleared.
            if(ExcavationProgression.Value == 100) { TurnOff(false); }
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            // The single EXCAVATION button is available only while the character carries at least
            // one explosive.
            return new List<ActionButton> { new ActionButton(character, this , "EXCAVATION", () => { return character.Inventory.NumberItem(ITEM.EXPLOSIVE) > 0; }, null, SetStateByIndex(character, 0)) };
        }
        
        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                    // The destination is the closest reachable entrance among EbouliEntrances.
                    Vector3 destination = character.AnimController.GetClosestValidDestination(EbouliEntrances.Select(s => s.position).ToList());
                    return new List<CharAction>
                    {
                        character.MoveToSomeWhere(character, destination),
                        new CharAction(character, this, null, null, 
                        () => 
                        {
                            OnExcavation(character);
                        },
                        () => { return ExcavationProgression.Value == 100; }, null, null, "", true, SymbolExcavation,
                        JaugeParameter: () => { return ExcavationProgression.Value; }, action : ACTION.CLEAR)
                    };
            }

            // Any index other than 0 yields no actions.
            return new List<CharAction>();
        }

        private void OnExcavation(ControllerChar character)
        {
            // Progress is a percentage scaled by task speed and frame time. With a clear length of
            // 20 seconds and task speed 1, it gains 5 % per second and finishes in 20 seconds.
            ExcavationProgression.Value += character.CharTaskSpeed * 100 * Time.deltaTime / ExcavationLength.Value;
            if(ExcavationProgression.Value >= 100)
            {
                // Clamping ensures the action's "== 100" completion check is met. One explosive is
                // consumed only at completion.
                ExcavationProgression.Value = 100;
                character.Inventory.AddItem(ITEM.EXPLOSIVE, -1);

                TurnOff(true);
            }
        }

        public void TurnOff(bool withExplosion)
        {
            Graphic.gameObject.SetActive(false);
            // Disabling the obstacle and collider lets characters path through the cleared area.
            // The explosion effect is enabled only when the rubble is cleared during play.
            RefObstacle.enabled = false;
            GetComponent<Collider>().enabled = false;

            if (withExplosion) Explosion.enabled = true;
        }

        [EasyButtons.Button]
        public void ClampEbouliEntranceToNavMesh()
        {
            foreach (Transform t in EbouliEntrances)
            {
                // Each entrance is snapped to the nearest NavMesh point within 3 units, searching
                // all areas. Entrances with no point in range keep their position and log a
                // message.
                if (NavMesh.SamplePosition(t.position, out NavMeshHit hit, 3, -1))
                {
                    t.position = hit.position;
                }
                else Debug.Log("fail clamp");
            }
        }
    }
}
