// Stand-in for the Unity engine (UnityEngine): Resources (text files shipped under Resources/, component "prefabs") and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;
        string content;

        internal TextAsset(string name, byte[] data)
        {
            objName = name;
            this.data = data;
        }

        public string text
        {
            get
            {
                if (content == null)
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                    {
                        content = reader.ReadToEnd();
                    }
                }
                return content;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // A text file under Resources/ gives a TextAsset; a component type gives a GameObject outside the scene
        // holding that component (a prefab: Instantiate brings copies to life); anything else is null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset)
            {
                return asset;
            }
            asset = null;
            // Any concrete component type yields a fresh GameObject holding only that component,
            // whether or not a prefab exists at the path; Unity returns null unless a prefab asset
            // is there.
            if (typeof(Component).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
            {
                GameObject prefab = GameObject.CreateDetached(Path.GetFileName(path));
                asset = prefab.AddComponent(systemTypeInstance);
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    // A file of any extension becomes a TextAsset here, a .png included; Unity
                    // makes TextAssets only from text-like extensions such as .txt, .json, .bytes
                    // and .csv.
                    asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                }
            }
            if (asset == null && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                // A prefab made at this path by a typed load is the GameObject an untyped load gives.
                foreach (KeyValuePair<string, Object> entry in loaded)
                {
                    Component c = entry.Value as Component;
                    if (c != null && c && entry.Key.EndsWith("|" + path))
                    {
                        return c.gameObject;
                    }
                }
            }
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        // Resources/<path>.<any extension>, names matched without regard to case as the engine does.
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                string found = null;
                bool last = i == parts.Length - 1;
                foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                {
                    string name = last ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
                    if (string.Equals(name, parts[i], StringComparison.OrdinalIgnoreCase) && !entry.EndsWith(".meta"))
                    {
                        found = entry;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                dir = found;
            }
            return parts.Length > 0 ? dir : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation is already done, while Unity frees
            // unreferenced assets over later frames.
            AsyncOperation op = new AsyncOperation();
            op.done = true;
            return op;
        }

        internal static void Reset()
        {
            foreach (Object asset in loaded.Values)
            {
                Component c = asset as Component;
                if (c != null)
                {
                    c.gameObject.destroyed = true;
                }
                asset.destroyed = true;
            }
            loaded.Clear();
        }
    }
}
