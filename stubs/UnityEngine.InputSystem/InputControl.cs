// Stand-in for the Input System's UnityEngine.InputSystem.InputControl (a key or button of a
// device) and the static InputSystem.FindControl, which resolves a binding path such as
// "<Keyboard>/leftShift" to its control ("/Keyboard/leftShift", shown as "Left Shift"). There are
// no devices here: any well-formed path names a control.
using System.Text;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal InputControl(string device, string controlPath)
        {
            path = "/" + device + "/" + controlPath;
            name = controlPath.Substring(controlPath.LastIndexOf('/') + 1);
            displayName = Words(name);
        }

        public string name { get; }

        public string displayName { get; }

        public string path { get; }

        // "leftShift" -> "Left Shift", "escape" -> "Escape".
        private static string Words(string controlName)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char c = controlName[i];
                if (i > 0 && char.IsUpper(c))
                {
                    text.Append(' ');
                }
                text.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return text.ToString();
        }
    }

    public static class InputSystem
    {
        public static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<"))
            {
                return null;
            }
            int close = path.IndexOf(">/");
            if (close < 0)
            {
                return null;
            }
            return new InputControl(path.Substring(1, close - 1), path.Substring(close + 2));
        }
    }
}
