/*
 * Asset describing one room type: its engine prefabs, symbols, colour, localized texts and the
 * prefab variants that ConstructibleRoom.InstallRoom chooses from by name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

namespace MimeRia.Room
{
    [CreateAssetMenu(menuName = "ScriptableObj/ModelRoom")]
    public class ModelRoom : ScriptableObject
    {
        public List<GameObject> RoomEnginePref;
        public Sprite BlocSymbol;
        public Sprite Symbol;
        public Color RoomColor;
        public List<PossibleRoom> PrefabBySize;
        [System.Serializable]
        public class PossibleRoom
        {
            public GameObject Prefab;
            public GameObject Decoration;
            public GameObject DecoToit;
        }
        public bool CanHaveBreach = true;
        public string RoomName => UtilityClass.Translate(RoomNameLOC);
        public string RoomDescription => UtilityClass.Translate(RoomDescriptionLOC);
        public LocalizedString RoomNameLOC;
        public LocalizedString RoomDescriptionLOC;
        public bool IsDisabled;

        [EasyButtons.Button]
        public void GetController(int engineNumber)
        {
            // Logs the ControllerEngine of the first RoomEnginePref entry, so the list must not be
            // empty.
            Debug.Log(RoomEnginePref[0].GetComponent<MimeRia.Engine.ControllerEngine>());
        }
    }
}
