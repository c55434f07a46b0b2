// The player's typed commands: the part of Unity's input and event system that a scene would play.
// Each command is followed by one frame.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Pointer = UnityEngine.UI.Pointer;

namespace Player
{
    /// <summary>
    /// Plays typed commands against the running scene, one per line. Every command that runs is
    /// followed by one frame, and a failing command prints "! name: message" without ending the
    /// run.
    /// </summary>
    public class Interpreter
    {
        private readonly TextWriter output;

        public Interpreter(TextWriter output)
        {
            this.output = output;
        }

        public void Run(TextReader input)
        {
            string line;
            // QuitRequested is checked before each read, so a quit raised during a frame leaves
            // the rest of the input unread.
            while (!Host.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
        }

        /// <summary>Runs one command and the frame after it; false when the command ends the program.</summary>
        public bool Execute(string line)
        {
            // Runs of spaces count as one separator. A blank line, or one starting with "#", is
            // skipped and runs no frame.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            // Everything after the command word, with inner spacing kept, so set and chat take
            // values with spaces: "chat bob hi  there" says "hi  there".
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "quit":
                        // Returns before the trailing frame, so quit runs none.
                        return false;
                    case "frames":
                        // One frame less here because one more always follows below: "frames 10"
                        // runs 9 + 1 = 10.
                        Host.RunFrames(int.Parse(words[1]) - 1);
                        break;
                    case "scene":
                        output.WriteLine(SceneManager.GetActiveScene().name);
                        break;
                    case "show":
                        Show(words.Length > 1 ? Resolve(words[1]).transform : null);
                        break;
                    case "click":
                        // Only a third word "right" makes it a right click; anything else is a
                        // left click.
                        Pointer.Click(Resolve(words[1]), words.Length > 2 && words[2] == "right");
                        break;
                    case "hover":
                        Pointer.Enter(Resolve(words[1]));
                        break;
                    case "unhover":
                        Pointer.Exit(Resolve(words[1]));
                        break;
                    case "drag":
                        Pointer.Drag(Resolve(words[1]), Resolve(words[2]));
                        break;
                    case "set":
                        Set(Resolve(words[1]), rest.Substring(words[1].Length).Trim());
                        break;
                    case "key":
                        foreach (string name in words.Skip(1))
                        {
                            Host.Hold(name);
                        }
                        break;
                    case "hold":
                    case "release":
                        foreach (string name in words.Skip(1))
                        {
                            Host.Keep(name, words[0] == "hold");
                        }
                        break;
                    case "point":
                        Vector3 world = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        // The world point becomes a screen position through the camera tagged
                        // MainCamera.
                        Host.MousePosition = UnityEngine.Camera.main.WorldToScreenPoint(world);
                        break;
                    case "call":
                        Call(words[1], words.Skip(2).ToArray());
                        break;
                    case "sounds":
                        Sounds();
                        break;
                    case "chat":
                        StreamChat.ChatService.Say(words[1], rest.Substring(words[1].Length).Trim());
                        break;
                    case "sub":
                        StreamChat.ChatService.Subscribe(words[1], int.Parse(words[2]));
                        break;
                    case "bits":
                        StreamChat.ChatService.Cheer(words[1], int.Parse(words[2]));
                        break;
                    default:
                        output.WriteLine("unknown command: " + words[0]);
                        // An unknown word runs no frame.
                        return true;
                }
            }
            catch (Exception e)
            {
                // Missing words, bad numbers and failed lookups all land here, and the frame below
                // still runs.
                output.WriteLine("! " + words[0] + ": " + e.Message);
            }
            Host.RunFrames(1);
            return !Host.QuitRequested;
        }

        private static float Number(string text)
        {
            // Invariant culture, so "0.5" parses the same whatever the machine's locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>The active object at a hierarchy path such as /Canvas/Menu/NewGame.</summary>
        public static GameObject Resolve(string path)
        {
            // Surrounding slashes are ignored. Several roots may share the first name; each is
            // tried in turn, and the first whose path ends on an active object wins.
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in SceneRoots())
            {
                if (root.name != parts[0])
                {
                    continue;
                }
                Transform t = root.transform;
                foreach (string part in parts.Skip(1))
                {
                    // Once a part is not found, the rest of the path stays null.
                    t = t == null ? null : Child(t, part);
                }
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            throw new ArgumentException("no active object at " + path);
        }

        /// <summary>A child by name; "Name#N" is the N-th child (from 1) of that name, for copies that share it.</summary>
        private static Transform Child(Transform parent, string part)
        {
            // The last "#" splits, so a name may itself hold one: "Row#2" is the second child
            // named "Row". A number past the count gives null, as a missing name does.
            int hash = part.LastIndexOf('#');
            if (hash < 0)
            {
                return parent.Find(part);
            }
            string name = part.Substring(0, hash);
            return parent.Cast<Transform>().Where(c => c.name == name).ElementAtOrDefault(int.Parse(part.Substring(hash + 1)) - 1);
        }

        private static GameObject[] SceneRoots()
        {
            // FindObjectsOfType finds only active objects, so an inactive root is never listed;
            // objects of every loaded scene are.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
        }

        /// <summary>
        /// The first control found wins, in this order. A dropdown's value is an option index from
        /// 0; a toggle takes "true" or "false".
        /// </summary>
        private static void Set(GameObject go, string value)
        {
            if (go.GetComponent<Slider>() is Slider slider)
            {
                slider.value = Number(value);
            }
            else if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                toggle.isOn = bool.Parse(value);
            }
            else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown tmpDropdown)
            {
                tmpDropdown.value = int.Parse(value);
            }
            else if (go.GetComponent<Dropdown>() is Dropdown dropdown)
            {
                dropdown.value = int.Parse(value);
            }
            else if (go.GetComponent<TMP_InputField>() is TMP_InputField field)
            {
                field.text = value;
            }
            else
            {
                throw new ArgumentException(go.name + " has no control to set");
            }
        }

        private void Call(string target, string[] args)
        {
            // Splits at the last dot, so the type may be given by its full name: "Ns.Type.Method".
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot);
            string methodName = target.Substring(dot + 1);
            // Only the assemblies that GameScene's assembly references are searched; the first
            // type matching by short or full name is used.
            Type type = typeof(GameScene).Assembly.GetReferencedAssemblies()
                .Select(Assembly.Load)
                .SelectMany(a => a.GetTypes())
                .First(t => t.Name == typeName || t.FullName == typeName);
            // What a scene's event or an inspector button reaches: a public method, or one marked [Button].
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == methodName && (m.IsPublic || m.IsDefined(typeof(EasyButtons.ButtonAttribute)))
                    && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
            // A static method of a class that is no component (e.g. a debug utility) needs no object.
            UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(type);
            // An object is needed unless the method is static on a class that is no component; a
            // static method of a component still needs an active one.
            if (component == null && !(method.IsStatic && !typeof(Component).IsAssignableFrom(type)))
            {
                throw new ArgumentException("no active " + typeName);
            }
            ParameterInfo[] parameters = method.GetParameters();
            // Arguments left out take the parameters' declared defaults.
            object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = method.Invoke(method.IsStatic ? null : component, values);
            // A returned IEnumerator runs as a coroutine on the found object, as a button would
            // start it.
            if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
            else if (result is string || (result != null && result.GetType().IsPrimitive))
            {
                // What the inspector shows of a button that returns a count or a text.
                output.WriteLine(target + " = " + System.Convert.ToString(result, CultureInfo.InvariantCulture));
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                // Enum names match case-insensitively.
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(GameObject))
            {
                return Resolve(text);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Resolve(text).GetComponent(type);
            }
            if (type == typeof(Vector3) || type == typeof(Color) || type == typeof(Color32))
            {
                // Comma-separated numbers: x,y,z for a point; r,g,b[,a] from 0 to 1 for a colour.
                float[] v = text.Split(',').Select(Number).ToArray();
                if (type == typeof(Vector3))
                {
                    return new Vector3(v[0], v[1], v[2]);
                }
                // Alpha defaults to 1. Color32 scales each channel to 0–255: "1,0.2,0" gives
                // 255,51,0.
                Color color = new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
                return type == typeof(Color) ? (object)color : (Color32)color;
            }
            // Anything else, such as int, float or bool, goes through ChangeType with invariant
            // culture.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The events playing now with their volume and parameters, then the global parameters (the volumes).</summary>
        private void Sounds()
        {
            foreach (var e in FMODUnity.RuntimeManager.PlayingEvents)
            {
                output.WriteLine(e.path + " volume=" + Text(e.volume) + string.Concat(e.parameters.Select(p => " " + p.Key + "=" + Text(p.Value))));
            }
            foreach (var p in FMODUnity.RuntimeManager.GlobalParameters)
            {
                output.WriteLine(p.Key + " = " + Text(p.Value));
            }
        }

        private static string Text(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private void Show(Transform from)
        {
            foreach (Transform root in from == null ? SceneRoots().Select(g => g.transform) : new[] { from })
            {
                Show(root, 0);
            }
        }

        private void Show(Transform t, int depth)
        {
            // An inactive object is left out together with everything under it.
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            StringBuilder lineText = new StringBuilder(new string(' ', depth * 2) + t.name);
            string text = t.GetComponent<TMP_Text>()?.text;
            if (!string.IsNullOrEmpty(text))
            {
                // Newlines become spaces so each object takes one output line.
                lineText.Append(": " + text.Replace("\n", " "));
            }
            output.WriteLine(lineText);
            foreach (Transform child in t)
            {
                Show(child, depth + 1);
            }
        }
    }
}
