// Stand-in for the Input System's UnityEngine.InputSystem.InputActionRebindingExtensions: binding
// overrides (ApplyBindingOverride, GetBindingIndexForControl, and saving / loading all overrides
// of a map or asset as JSON: {"bindings":[{"action":"Map/Action","id":"...","path":"..."}]}) and
// interactive rebinding. A started RebindingOperation waits over the frames for the player to hold
// a keyboard key or mouse button (Host.IsHeld with the control's name, e.g. "k", "leftShift",
// "escape"): a canceling control cancels it, an excluded one is ignored, any other becomes the
// binding's override path (or is handed to OnApplyBinding) and completes it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            InputBinding binding = action.bindingList[bindingIndex];
            binding.overridePath = path;
            action.bindingList[bindingIndex] = binding;
        }

        public static int GetBindingIndexForControl(this InputAction action, InputControl control)
        {
            // Paths are compared as text after FindControl, with no devices or layouts, so a
            // control matches only a binding written with that same device and control name; the
            // Input System checks which controls each binding actually resolved to.
            return action.bindingList.FindIndex(b => !b.isComposite && InputSystem.FindControl(b.effectivePath)?.path == control?.path);
        }

        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            JArray list = new JArray();
            foreach (InputAction action in actions)
            {
                foreach (InputBinding binding in action.bindingList.Where(b => b.overridePath != null))
                {
                    // Each entry has only action, id and path; the Input System also writes
                    // interactions and processors.
                    list.Add(new JObject
                    {
                        ["action"] = action.map.name + "/" + action.name,
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.overridePath
                    });
                }
            }
            return new JObject { ["bindings"] = list }.ToString();
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                foreach (InputAction action in actions)
                {
                    for (int i = 0; i < action.bindingList.Count; i++)
                    {
                        action.ApplyBindingOverride(i, null);
                    }
                }
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            foreach (JToken entry in JObject.Parse(json)["bindings"] ?? new JArray())
            {
                Guid id = Guid.Parse((string)entry["id"]);
                foreach (InputAction action in actions)
                {
                    int index = action.bindingList.FindIndex(b => b.id == id);
                    if (index >= 0)
                    {
                        action.ApplyBindingOverride(index, (string)entry["path"]);
                    }
                }
            }
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            return new RebindingOperation(action, bindingIndex);
        }

        public sealed class RebindingOperation : IDisposable
        {
            private static readonly string[] Keys = ("space enter tab backquote quote semicolon comma period slash backslash leftBracket rightBracket minus equals "
                + "leftShift rightShift leftAlt rightAlt leftCtrl rightCtrl escape leftArrow rightArrow upArrow downArrow backspace pageDown pageUp home end insert delete "
                + "numpadEnter numpadDivide numpadMultiply numpadPlus numpadMinus numpadPeriod")
                .Split(' ')
                .Concat(Enumerable.Range('a', 26).Select(c => ((char)c).ToString()))
                .Concat(Enumerable.Range(0, 10).Select(n => n.ToString()))
                .Concat(Enumerable.Range(0, 10).Select(n => "numpad" + n))
                .Concat(Enumerable.Range(1, 12).Select(n => "f" + n))
                .ToArray();

            private static readonly string[] MouseButtons = { "leftButton", "rightButton", "middleButton" };

            private readonly InputAction _action;
            private readonly int _bindingIndex;
            private readonly List<string> _excluded = new List<string>();
            private readonly List<string> _canceling = new List<string>();
            private Action<RebindingOperation> _onComplete;
            private Action<RebindingOperation> _onCancel;
            private Action<RebindingOperation, string> _onApplyBinding;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                _action = action;
                _bindingIndex = bindingIndex;
            }

            public bool started { get; private set; }

            public bool completed { get; private set; }

            public bool canceled { get; private set; }

            public RebindingOperation WithControlsExcluding(string path)
            {
                _excluded.Add(path);
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                _canceling.Add(binding);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                _onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                _onCancel = callback;
                return this;
            }

            public RebindingOperation OnApplyBinding(Action<RebindingOperation, string> callback)
            {
                _onApplyBinding = callback;
                return this;
            }

            /// <summary>
            /// Nothing here checks that the action is disabled; the Input System's Start throws
            /// InvalidOperationException for an enabled action.
            /// </summary>
            public RebindingOperation Start()
            {
                started = true;
                completed = false;
                canceled = false;
                RebindingRunner.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started)
                {
                    return;
                }
                started = false;
                canceled = true;
                RebindingRunner.Remove(this);
                _onCancel?.Invoke(this);
            }

            public void Dispose()
            {
                started = false;
                RebindingRunner.Remove(this);
            }

            // Called each frame while started: looks for a held key or mouse button.
            internal void Poll()
            {
                // Only the listed keyboard keys and three mouse buttons are seen, taken in list
                // order, and excludes match as plain text prefixes, so "<Keyboard>/f1" also drops
                // f10 to f12; the Input System watches input events from any device.
                string path = Keys.Where(Host.IsHeld).Select(k => "<Keyboard>/" + k)
                    .Concat(MouseButtons.Where(Host.IsHeld).Select(b => "<Mouse>/" + b))
                    .FirstOrDefault(p => !_excluded.Any(e => p.StartsWith(e, StringComparison.OrdinalIgnoreCase)));
                if (path == null)
                {
                    return;
                }
                if (_canceling.Any(c => string.Equals(c, path, StringComparison.OrdinalIgnoreCase)))
                {
                    Cancel();
                    return;
                }
                started = false;
                completed = true;
                RebindingRunner.Remove(this);
                if (_onApplyBinding != null)
                {
                    _onApplyBinding(this, path);
                }
                else if (_bindingIndex >= 0)
                {
                    _action.ApplyBindingOverride(_bindingIndex, path);
                }
                _onComplete?.Invoke(this);
            }
        }
    }

    // A hidden object whose Update lets the started rebinding operations look at the held keys.
    internal class RebindingRunner : MonoBehaviour
    {
        private static RebindingRunner _instance;
        private static readonly List<InputActionRebindingExtensions.RebindingOperation> Operations = new List<InputActionRebindingExtensions.RebindingOperation>();

        internal static void Add(InputActionRebindingExtensions.RebindingOperation operation)
        {
            Operations.Add(operation);
            // The Input System drives rebinding from its own input updates; here a "[InputSystem]"
            // GameObject does it, and none is made while Host.Deferring is set.
            if (_instance == null && !Host.Deferring)
            {
                GameObject go = new GameObject("[InputSystem]");
                _instance = go.AddComponent<RebindingRunner>();
                DontDestroyOnLoad(go);
            }
        }

        internal static void Remove(InputActionRebindingExtensions.RebindingOperation operation)
        {
            Operations.Remove(operation);
        }

        private void Update()
        {
            foreach (InputActionRebindingExtensions.RebindingOperation operation in Operations.ToList())
            {
                operation.Poll();
            }
        }
    }
}
