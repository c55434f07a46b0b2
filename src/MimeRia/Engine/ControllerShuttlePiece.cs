/*
 * Lets a character retrieve a shuttle piece once. The single search button becomes a walk to the
 * object followed by a trigger action that calls OnLoot. OnLoot grants one unit of Loot, sets
 * IsLooted, hides the object, opens an event panel, plays a dialogue line and applies a
 * mental-health change to every living character. On a loaded game, Initialization reads IsLooted
 * and hides a piece that was already taken.
 */
using System;
using System.Linq;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Localization;

namespace MimeRia.Engine
{
    public class ControllerShuttlePiece : ControllerInteractable
    {
        [Header("SHUTTLE PIECE")]
        public RESSOURCES Loot;
        
        [SerializeField] private Sprite ConceptArtVaisseau;
        [SerializeField] LocalizedString Title;
        [SerializeField] LocalizedString Description;
        [SerializeField] LocalizedString ButtonValidate;
        
        /// <summary>
        /// Written by OnLoot and read by Initialization to decide whether the piece starts hidden.
        /// </summary>
        public CustomBool IsLooted;

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            // On a new game the stored flag is ignored and the piece stays visible.
            if (!newGame && IsLooted.Value)
            {
                Desactive();
            }
        }

        public override System.Collections.Generic.List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            var list = new System.Collections.Generic.List<ActionButton>();

            // The availability delegate and the next argument are null, so the button carries no
            // availability check of its own.
            var act = new ActionButton(
                LocalizationManager.Translate("Action", "LOOT_SHUTLE_PIECE"),
                character, actionTarget, null, null, SetStateByIndex(character, 0), SKILL.NONE,
                IconeManager.Icone(ICON.ICON_ACTION_SEARCH)
            );

            list.Add(act);

            return list;
        }

        public override System.Collections.Generic.List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case 0:
                    // Order matters: the character first walks to the piece, then the trigger step
                    // with value 1 calls OnLoot.
                    var lst = new System.Collections.Generic.List<CharAction>();
                    lst.Add(MoveToThisInteractable(character));
                    lst.Add(
                        TriggerAction(
                        character, 
                        1,
                        () => OnLoot(),
                        IconeManager.Icone(ICON.ICON_ACTION_SEARCH)
                    ));
                    return lst;
            }
            
            return new System.Collections.Generic.List<CharAction>();
        }
        
        /// <summary>
        /// The Button attribute also lets OnLoot be run from the inspector.
        /// </summary>
        [Button]
        public void OnLoot()
        {
            // The resource and the flag are updated before the object is hidden and the UI opens.
            RessourceManager.Access.AddRessource(Loot, 1);
            IsLooted.Value = true;
            
            Desactive();
            
            // The panel shows the concept art, the translated title and the description
            // (translated with this object), plus one button that closes the front panel.
            PannelManager.Access.NewEvent
            (
                ConceptArtVaisseau,
                UtilityClass.Translate(Title), UtilityClass.Translate(Description, this),
                new System.Collections.Generic.List<PannelManager.UnityActionString>()
                {
                    new(() => PannelManager.Access.CloseCurrentFrontPannel(), ButtonValidate)
                }
            );
            
            
            MELRONIA.Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.EVENT_BOX_GUIDELINES_SPACIALSHUTTLE_PIECE);

            // Every living character receives the same balancing value read from the
            // TRIGGER_LOOT_SHUTLE_PIECE_MENTAL_HEALTH key.
            foreach (var character in CharacterManager.Access.GetAllCharAlive())
            {
                character.AddJaugeMentalHealth(EquilibrageManager.Access.GetValue<float>("TRIGGER_LOOT_SHUTLE_PIECE_MENTAL_HEALTH"), "LOOT_SHUTTLE_PIECE");
            }
        }

        void Desactive()
        {
            // GetComponentsInChildren also returns this object's own Transform, so the root is
            // filtered out. Only the descendants are deactivated and this component keeps running.
            GetComponentsInChildren<Transform>().Where(s => s.gameObject != gameObject).ToList().ForEach(s => s.gameObject.SetActive(false));
            
            // The collider is optional, but a HighLightInteractable is expected on the same
            // object.
            if (GetComponent<Collider>() != null)
                GetComponent<Collider>().enabled = false;
            
            GetComponent<HighLightInteractable>().enabled = false;
        }
    }
}
