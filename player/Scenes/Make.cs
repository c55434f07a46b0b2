// What the scene builders share: making objects, UI elements and prefabs, and setting the values
// that a scene file would hold (serialized fields, private ones included).
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Player
{
    public static class Make
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A scene object under parent (or at the root).</summary>
        public static GameObject Object(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A component on a new scene object.</summary>
        public static T Object<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent).AddComponent<T>();
        }

        /// <summary>A UI object (with a RectTransform) under parent.</summary>
        public static GameObject Ui(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        public static T Ui<T>(string name, Transform parent) where T : Component
        {
            return Ui(name, parent).AddComponent<T>();
        }

        /// <summary>A screen-size canvas with the scene's event system.</summary>
        public static Canvas Canvas(string name = "Canvas")
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            Canvas canvas = go.AddComponent<Canvas>();
            if (EventSystem.current == null && UnityEngine.Object.FindObjectOfType<EventSystem>(true) == null)
            {
                Object<EventSystem>("EventSystem");
            }
            return canvas;
        }

        public static TMP_Text Text(string name, Transform parent, string text = "")
        {
            TextMeshProUGUI t = Ui<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>
        /// The text shows that string table entry, as the scene's LocalizeStringEvent beside it
        /// does: now and again each time the selected language changes.
        /// </summary>
        public static TMP_Text Localized(TMP_Text text, string table, string key)
        {
            LocalizeStringEvent localize = text.gameObject.AddComponent<LocalizeStringEvent>();
            localize.OnUpdateString.AddListener(text.SetText);
            localize.StringReference = new LocalizedString(table, key);
            return text;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick = null)
        {
            Button b = Ui<Button>(name, parent);
            b.gameObject.AddComponent<Image>();
            if (onClick != null)
            {
                b.onClick.AddListener(onClick);
            }
            return b;
        }

        /// <summary>Keeps go as a prefab: outside the scene and never active there; its copies take its own active state.</summary>
        public static T Prefab<T>(T component) where T : Component
        {
            Host.Prefab(component.gameObject);
            return component;
        }

        /// <summary>Sets a field or property as the scene file would, private serialized ones included.</summary>
        public static T Set<T>(T target, string member, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(f.IsStatic ? null : target, value);
                    return target;
                }
                PropertyInfo p = t.GetProperty(member, Flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>Reads a field or property, private ones included.</summary>
        public static object Get(object target, string member)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Flags | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f.GetValue(target);
                }
                PropertyInfo p = t.GetProperty(member, Flags | BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    return p.GetValue(target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }
    }
}
