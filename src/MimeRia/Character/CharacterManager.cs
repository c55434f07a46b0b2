/*
 * Keeps the roster of spawned characters and which living one is selected. Around that it offers
 * lookups, cheat methods that act on living characters, selection changes that raise
 * OnNewCharacterSelection, save and load of the roster, and death handling. The selection index
 * counts only living characters, so selection lookups go through the freshly filtered alive list.
 * Loading rebuilds the roster by spawning each saved design through AddCharacter, which also hands
 * every new character to UI_CharManager and to CameraInterference.AddBalise.
 */
using UnityEngine;

using EasyButtons;
using QFSW.QC;
using System.Linq;

using System;
using System.Collections.Generic;
using MimeRia.Camera;

namespace MimeRia.Character
{
    public class CharacterManager : Singleton<CharacterManager>
    {
       
        public GameObject CharPrefab;
        public int InitialNumberChar = 1;

        [CenteredHeader("REAL TIME DATA")]
        public CustomInt IndexCharSelected;
        
        /// <summary>
        /// Every spawned character, dead or alive, in spawn order; Save writes it in this order and
        /// Initialization re-adds it in the same order.
        /// </summary>
        [SerializeField]
        private List<ControllerChar> _character = new List<ControllerChar>();

        #region Events

        /// <summary>
        /// Raised by KillCharacter after the selection index is adjusted and before the end-game
        /// and mental-health steps.
        /// </summary>
        public Action<ControllerChar> CharacterDieEvent;
        /// <summary>
        /// The bool is true when the selection index did not change, e.g. selecting index 0 while 0
        /// was already selected.
        /// </summary>
        public Action<ControllerChar, bool> OnNewCharacterSelection;

        #endregion

        #region DEBUG OPTION

        #region Configurator

        /// <summary>
        /// Returns -1 for a dead character or one not in the roster, since only the filtered alive
        /// list is searched.
        /// </summary>
        public int GetCharacterIndexAlive(ControllerChar controllerChar)
        {
            return GetAllCharAlive().FindIndex(s => s == controllerChar);
        }

        public int GetCharacterIndex(ControllerChar controllerChar)
        {
            return GetAllChar().FindIndex(s => s == controllerChar);
        }
        /// <summary>
        /// The index is into the full roster, dead characters included, and must lie in 0..Count-1
        /// for ElementAt.
        /// </summary>
        public ControllerChar GetCharacterByIndex(int index)
        {
            return GetAllChar().ElementAt(index);
        }

        public ControllerChar GetSelectedCharacter()
        { 
            // IndexCharSelected is an index into the alive list, not into the full list;
            // KillCharacter moves it back when an earlier member dies.
            return GetAllCharAlive()[IndexCharSelected.Value];
        }
        
        /// <summary>
        /// Builds a new list on each call, so an index taken from it holds only until some
        /// character's alive state changes.
        /// </summary>
        public List<ControllerChar> GetAllCharAlive()
        {
            return _character.FindAll(s => s.CharacterIsAlive.Value);
        }
        
        public List<ControllerChar> GetAllChar()
        {
            return _character;
        }
        
        public bool IsThereCharAlive()
        {
            return GetAllCharAlive().Count > 0;
        }

        /// <summary>
        /// Rebuilds the alive list on every read.
        /// </summary>
        public int CharAliveNumber => GetAllCharAlive().Count();

        /// <summary>
        /// Unlike IndexCharSelected, this index is into the full roster.
        /// </summary>
        public bool IsCharacterIndexAlive(int index)
        {
            return _character[index].CharacterIsAlive.Value;
        }
        #endregion

        #region Cheats

        /// <summary>
        /// Sets every gauge and EvaOxygen of each living character to 100.
        /// </summary>
        public void RestaureAllJauge()
        {
            GetAllCharAlive().ForEach(c => { c.CharJauges.ForEach(jauge => jauge.Jauge.Value = 100); 
                c.EvaOxygen.Value = 100; 
                });
        }

        public void RemoveAllBuff()
        {
            GetAllCharAlive().ForEach(c => {
                for (int i = 0; i < c.CharBuff.Count(); i++)
                {
                    c.RemoveBuffByName(c.CharBuff[i].Name);
                }
            });
        }

        /// <summary>
        /// Matching ignores case by comparing upper-cased Name or FirstName with the given name;
        /// the first living match gets the item, and dead characters are never matched. The same
        /// lookup is used by the other name-based cheats below.
        /// </summary>
        public void AddEquipment(string charName, ITEM item, int number)
        {
            GetAllCharAlive().Find(c => c.RefCharDesign.Stats.Name.ToUpper() == charName.ToUpper() || c.RefCharDesign.Stats.FirstName.ToUpper() == charName.ToUpper()).AddItem(item, number);
        }

        /// <summary>
        /// Goes to the selected living character.
        /// </summary>
        public void AddEquipment(ITEM item, int number)
        {
            GetSelectedCharacter().AddItem(item, number);
        }

        public void SetJauge(string charName, JAUGE jauge, float value)
        {
            GetAllCharAlive().Find(c => c.RefCharDesign.Stats.Name.ToUpper() == charName.ToUpper() || c.RefCharDesign.Stats.FirstName.ToUpper() == charName.ToUpper()).GetJauge(jauge).Jauge.Value = value;
        }

        public void SetOxygen(string charName, float value)
        {
            GetAllCharAlive().Find(c => c.RefCharDesign.Stats.Name.ToUpper() == charName.ToUpper() || c.RefCharDesign.Stats.FirstName.ToUpper() == charName.ToUpper()).EvaOxygen.Value = value;
        }

        public void AddBuff(string charName, BUFFNAME buff)
        {
            ControllerChar character = GetAllCharAlive().Find(c => c.RefCharDesign.Stats.Name.ToUpper() == charName.ToUpper() || c.RefCharDesign.Stats.FirstName.ToUpper() == charName.ToUpper());
            character.AddNewBuff(buff, character, false, false);
        }

        public void RemoveBuff(string charName, BUFFNAME buff)
        {
            GetAllCharAlive().Find(c => c.RefCharDesign.Stats.Name.ToUpper() == charName.ToUpper() || c.RefCharDesign.Stats.FirstName.ToUpper() == charName.ToUpper()).RemoveBuffByName(buff);
        }

        #endregion

        #endregion

        #region Set Character

        /// <summary>
        /// Resets the selection to alive index 0; the event's flag is true only if index 0 was
        /// already selected.
        /// </summary>
        public void SelectFirstAliveChar()
        {
            int charSelect = IndexCharSelected.Value;
            IndexCharSelected.Value = 0;
            OnNewCharacterSelection?.Invoke(GetSelectedCharacter(), charSelect == 0);
        }

        /// <summary>
        /// IndexOf on the alive list gives -1 for a character that is not alive.
        /// </summary>
        public void SetPlayerSelected(ControllerChar character)
        {
            int charSelect = IndexCharSelected.Value;
            IndexCharSelected.Value = GetAllCharAlive().IndexOf(character);
            OnNewCharacterSelection?.Invoke(character, charSelect == IndexCharSelected.Value);
        }

        /// <summary>
        /// The previous index is kept so the event can report whether the selection actually
        /// changed.
        /// </summary>
        public void SetPlayerSelectedByIndex(int index)
        {
            int charSelect = IndexCharSelected.Value;

            IndexCharSelected.Value = index;

            // The index is into the alive list, as IndexCharSelected is everywhere.
            OnNewCharacterSelection?.Invoke(GetSelectedCharacter(), charSelect == index);
        }

        #endregion

        #region DataManagment

        /// <summary>
        /// On a loaded game, SelectedForGame flags are copied back into DataManager.CharData by
        /// position. After that, charNumber characters are respawned from their saved design
        /// indices, with setTransform false.
        /// </summary>
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);

            if (!newGame)
            {
                for (int i = 0; i < LoadProperty<List<bool>>("SelectedForGames").Count(); i++)
                {
                    Singleton<DataManager>.Access.CharData[i].SelectedForGame = LoadProperty<List<bool>>("SelectedForGames")[i];
                }

                // The saved selection index is set aside, held at 0 while characters are
                // respawned, and then restored.
                int charSelect = IndexCharSelected.Value;

                IndexCharSelected.Value = 0;

                // Designs are found by their position in CharData, the same mapping Save uses for
                // indexDesign; e.g. a saved index of 2 respawns CharData[2].CharSO.
                List<CharDesignData> allCharList = dataManager.CharData.Select(d => d.CharSO).ToList();
                for (int i = 0; i < LoadProperty<int>("charNumber"); i++)
                {
                    AddCharacter(allCharList[LoadProperty<List<int>>("indexDesign")[i]], Vector3.zero, Quaternion.identity, false);
                }

                IndexCharSelected.Value = charSelect;
            }
        }

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);

            SaveProperty(_character.Count(), "charNumber");
            // Each character is stored as the index of its design in CharData's CharSO list; a
            // design absent from that list is stored as -1.
            SaveProperty(_character.Select(c => dataManager.CharData.Select(d => d.CharSO).ToList().IndexOf(c.RefCharDesign)).ToList(), "indexDesign");
            SaveProperty(Singleton<DataManager>.Access.CharData.Select(s => s.SelectedForGame).ToList(), "SelectedForGames");
        }

        #endregion

        /// <summary>
        /// With setTransform false the instance is placed relative to this object instead of at the
        /// given position and rotation. Either way it is parented here, appended to the roster, and
        /// then announced to UI_CharManager and CameraInterference.
        /// </summary>
        public ControllerChar AddCharacter(CharDesignData design, Vector3 position, Quaternion rotation, bool setTransform = true)
        {
            var charInstance = setTransform ? Instantiate(CharPrefab, position, rotation, transform).GetComponent<ControllerChar>() :
                                                        Instantiate(CharPrefab, transform).GetComponent<ControllerChar>();
            charInstance.SetRefCharDesign(design);

            _character.Add(charInstance);

            Singleton<UI_CharManager>.Access.NewCharacter(charInstance);

            Singleton<CameraInterference>.Access.AddBalise(charInstance.transform);

            return charInstance;
        }

        public void KillCharacter(ControllerChar character)
        {
            // The selection is moved before the death event so that listeners see a valid
            // selection. The dead member's place is counted among the living, as the selection is.
            int index = _character.FindAll(c => c == character || c.CharacterIsAlive.Value).IndexOf(character);
            // E.g. alive A, B, C with B selected (1): killing B gives index 1, so alive index 0 is
            // selected. Killing A gives 0 < 1, so the index drops to 0, which still points to B.
            if (index == IndexCharSelected.Value && IsThereCharAlive())
            {
                SelectFirstAliveChar();
            }
            else if (index < IndexCharSelected.Value) IndexCharSelected.Value--;
            CharacterDieEvent?.Invoke(character);

            // With no one left alive the game ends through EndGame(true), and the mental-health
            // change is skipped.
            if (!IsThereCharAlive())
            {
                Singleton<PannelManager>.Access.EndGame(true);
                return;
            }

            // Each survivor gets the mental-health change configured under
            // TRIGGER_OTHER_CHAR_DEATH_MENTAL_HEALTH.
            foreach (var c in GetAllCharAlive())
                c.AddJaugeMentalHealth(Singleton<EquilibrageManager>.Access.GetValue<float>("TRIGGER_OTHER_CHAR_DEATH_MENTAL_HEALTH"), "OTHER_CHAR_DEATH");

            // If the number boarded on the Navette equals the number alive, the game ends through
            // EndGame(false).
            if (Singleton<GlobalRef>.Access.Navette.NumberCharBoarding == CharAliveNumber)
                Singleton<PannelManager>.Access.EndGame(false);
        }

        /// <summary>
        /// Clicks over UI elements are ignored; clicking a character other than the selected one
        /// selects it.
        /// </summary>
        private void OnLeftClick(RaycastHit collisionGO)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;

            ControllerChar character = collisionGO.collider.GetComponent<ControllerChar>();
            if (character != null && character != GetSelectedCharacter())
            {
                SetPlayerSelected(character);
            }
        }
    }
}
