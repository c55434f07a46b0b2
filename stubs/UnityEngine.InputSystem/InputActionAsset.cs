// Stand-in for the Input System's UnityEngine.InputSystem.InputActionAsset (an .inputactions
// asset), InputActionMap and the IInputActionCollection / IInputActionCollection2 interfaces.
// FromJson reads the asset's JSON: maps[].name, maps[].actions[].name and maps[].bindings[] (name,
// path, action, isComposite, isPartOfComposite, id). A binding without an id gets one made from its
// map's name and its place in the map, so the same JSON always gives the same ids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public ReadOnlyArray<InputAction> actions
        {
            get { return new ReadOnlyArray<InputAction>(actionList.ToArray()); }
        }

        public IEnumerable<InputBinding> bindings
        {
            get { return actionList.SelectMany(a => a.bindingList).ToList(); }
        }

        public bool enabled
        {
            get { return actionList.Any(a => a.enabled); }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Only names are matched here; the Input System's InputActionMap.FindAction also
            // accepts an action's id.
            InputAction action = actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            }
            return action;
        }

        public bool Contains(InputAction action)
        {
            return actionList.Contains(action);
        }

        public void Enable()
        {
            actionList.ForEach(a => a.Enable());
        }

        public void Disable()
        {
            actionList.ForEach(a => a.Disable());
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            return actionList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public ReadOnlyArray<InputActionMap> actionMaps
        {
            get { return new ReadOnlyArray<InputActionMap>(_maps.ToArray()); }
        }

        public IEnumerable<InputBinding> bindings
        {
            get { return _maps.SelectMany(m => m.bindings).ToList(); }
        }

        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            JObject root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (JToken mapJson in root["maps"] ?? new JArray())
            {
                InputActionMap map = new InputActionMap((string)mapJson["name"]);
                foreach (JToken actionJson in mapJson["actions"] ?? new JArray())
                {
                    // Only each action's name is kept; its id and type in the JSON are skipped,
                    // though the Input System reads them.
                    map.actionList.Add(new InputAction((string)actionJson["name"], map));
                }
                int index = 0;
                foreach (JToken b in mapJson["bindings"] ?? new JArray())
                {
                    InputBinding binding = new InputBinding
                    {
                        id = b["id"] != null ? Guid.Parse((string)b["id"]) : MadeId(map.name, index),
                        name = (string)b["name"] ?? "",
                        path = (string)b["path"],
                        action = (string)b["action"],
                        isComposite = (bool?)b["isComposite"] ?? false,
                        isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false
                    };
                    // A binding whose action is not in this map is dropped, so it is missing from
                    // bindings; the Input System keeps such a binding among the map's bindings.
                    map.FindAction(binding.action)?.bindingList.Add(binding);
                    index++;
                }
                asset._maps.Add(map);
            }
            return asset;
        }

        private static Guid MadeId(string mapName, int index)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(mapName + "/" + index)));
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            // Names only; the Input System's FindActionMap also accepts a map's id.
            InputActionMap map = _maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            }
            return map;
        }

        // "Map/Action" looks in that map only; a plain name looks in every map.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Action and map ids are not looked up here, unlike the Input System, which also
            // accepts an action's id.
            int slash = actionNameOrId.IndexOf('/');
            IEnumerable<InputActionMap> maps = slash < 0 ? _maps : _maps.Where(m => string.Equals(m.name, actionNameOrId.Substring(0, slash), StringComparison.OrdinalIgnoreCase));
            string actionName = actionNameOrId.Substring(slash + 1);
            InputAction action = maps.Select(m => m.FindAction(actionName)).FirstOrDefault(a => a != null);
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            }
            return action;
        }

        public bool Contains(InputAction action)
        {
            return _maps.Any(m => m.Contains(action));
        }

        public void Enable()
        {
            _maps.ForEach(m => m.Enable());
        }

        public void Disable()
        {
            _maps.ForEach(m => m.Disable());
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            return _maps.SelectMany(m => m.actionList).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
