// Stand-in for Unity's UnityEngine.Resources: text data ships as files under
// <output>/Resources/<path>.json|.txt|.csv|.bytes and loads as a TextAsset; missing art (textures,
// sprites, materials, meshes) loads as a blank placeholder of the asked type named after the path,
// the same one each time it is asked for.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only these four extensions are looked for in this stub, while Unity also loads other
        /// text files, such as .xml, as text assets.
        /// </summary>
        private static readonly string[] TextExtensions = { ".json", ".txt", ".csv", ".bytes" };
        private static readonly Dictionary<string, Object> Registry = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Registry.TryGetValue(path, out Object asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                // Text is not kept in Registry, so each call reads the file again and gives a new
                // TextAsset; Unity gives the same object for repeated loads of one asset.
                TextAsset text = LoadTextFile(path);
                if (text != null)
                {
                    return text;
                }
            }
            // Unity returns null for art that is not found; this stub returns a placeholder
            // instead.
            if (IsArt(systemTypeInstance))
            {
                Object placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
                placeholder.name = Path.GetFileName(path);
                Registry[path] = placeholder;
                return placeholder;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string prefix = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> entry in Registry)
            {
                if ((entry.Key == path || entry.Key.StartsWith(prefix)) && entry.Value is T asset && asset != null)
                {
                    found.Add(asset);
                }
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        if (Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                        {
                            found.Add((T)(Object)ReadText(file));
                        }
                    }
                }
            }
            return found.ToArray();
        }

        private static TextAsset LoadTextFile(string path)
        {
            foreach (string extension in TextExtensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return ReadText(file);
                }
            }
            return null;
        }

        private static TextAsset ReadText(string file)
        {
            TextAsset text = new TextAsset(File.ReadAllBytes(file));
            text.name = Path.GetFileNameWithoutExtension(file);
            return text;
        }

        private static bool IsArt(Type type)
        {
            return typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(Material)
                || type == typeof(Mesh);
        }
    }
}
