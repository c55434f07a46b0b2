// Stand-in for the Input System's UnityEngine.InputSystem.InputAction and InputBinding. An action
// is held while the player holds (Host.IsHeld) the action's name or the control of one of its
// bindings, e.g. "escape" for "<Keyboard>/escape" (names compare case-insensitively). A held,
// enabled action is triggered and pressed in that frame; ReadValue gives 1 for a held axis or
// button (one wheel notch, 120, for the scroll axis), the mouse position for a "<Mouse>/position"
// binding, its move since the last frame for "<Mouse>/delta" and the sum of the held parts of a 2D vector composite ("up", "down", "left", "right").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath
        {
            get { return overridePath ?? path; }
        }
    }

    public sealed class InputAction
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();

        internal readonly InputActionMap map;

        internal InputAction(string name, InputActionMap map)
        {
            this.name = name;
            this.map = map;
        }

        public string name { get; }

        public bool enabled { get; private set; }

        public ReadOnlyArray<InputBinding> bindings
        {
            get { return new ReadOnlyArray<InputBinding>(bindingList.ToArray()); }
        }

        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                return new ReadOnlyArray<InputControl>(bindingList.Where(b => !b.isComposite)
                    .Select(b => InputSystem.FindControl(b.effectivePath)).Where(c => c != null).ToArray());
            }
        }

        public bool triggered
        {
            get { return IsPressed(); }
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        public bool IsPressed()
        {
            return enabled && (Host.IsHeld(name) || bindingList.Any(b => !b.isComposite && IsHeld(b)));
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled)
            {
                return default;
            }
            if (typeof(TValue) == typeof(Vector2))
            {
                return (TValue)(object)ReadVector2();
            }
            if (typeof(TValue) == typeof(float))
            {
                return (TValue)(object)ReadFloat();
            }
            return default;
        }

        // The mouse wheel ("<Mouse>/scroll/y") reads one notch, 120, forward while the action or
        // "scroll/up" is held and -120 back while "scroll/down" is held.
        private float ReadFloat()
        {
            if (bindingList.Any(b => string.Equals(b.effectivePath, "<Mouse>/scroll/y", StringComparison.OrdinalIgnoreCase)))
            {
                return Host.IsHeld("scroll/down") ? -120f : IsPressed() || Host.IsHeld("scroll/up") ? 120f : 0f;
            }
            return IsPressed() ? 1f : 0f;
        }

        private Vector2 ReadVector2()
        {
            Vector2 value = Vector2.zero;
            foreach (InputBinding b in bindingList)
            {
                if (string.Equals(b.effectivePath, "<Mouse>/position", StringComparison.OrdinalIgnoreCase))
                {
                    return Host.MousePosition;
                }
                if (string.Equals(b.effectivePath, "<Mouse>/delta", StringComparison.OrdinalIgnoreCase))
                {
                    return Host.MouseDelta;
                }
                if (b.isPartOfComposite && IsHeld(b))
                {
                    value += Direction(b.name);
                }
            }
            return value.magnitude > 1f ? value / value.magnitude : value;
        }

        private static Vector2 Direction(string part)
        {
            switch (part)
            {
                case "up": return new Vector2(0f, 1f);
                case "down": return new Vector2(0f, -1f);
                case "left": return new Vector2(-1f, 0f);
                case "right": return new Vector2(1f, 0f);
                default: return Vector2.zero;
            }
        }

        private static bool IsHeld(InputBinding binding)
        {
            InputControl control = InputSystem.FindControl(binding.effectivePath);
            return control != null && Host.IsHeld(control.path.Substring(control.path.IndexOf('/', 1) + 1));
        }
    }
}
