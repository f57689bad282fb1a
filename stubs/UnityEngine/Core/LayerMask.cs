// Stand-in for the Unity engine (UnityEngine): LayerMask, with the tag and layer names read from ProjectSettings/TagManager.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            int layer;
            return ProjectTags.Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }

    // The project's tags and layers: lines "tag NAME" and "layer N NAME" in ProjectSettings/TagManager.txt.
    internal static class ProjectTags
    {
        static HashSet<string> tags;
        static Dictionary<string, int> layers;

        internal static Dictionary<string, int> Layers
        {
            get
            {
                Read();
                return layers;
            }
        }

        internal static bool IsTag(string tag)
        {
            Read();
            return tag != null && tags.Contains(tag);
        }

        static void Read()
        {
            if (tags != null)
            {
                return;
            }
            tags = new HashSet<string> { "Untagged" };
            // Only Untagged and Default exist unless TagManager.txt names more; Unity also has
            // built-in tags like MainCamera and Player and layers TransparentFX, Ignore Raycast,
            // Water and UI, which here give -1.
            layers = new Dictionary<string, int> { { "Default", 0 } };
            string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.txt");
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("tag "))
                {
                    tags.Add(line.Substring(4).Trim());
                }
                else if (line.StartsWith("layer "))
                {
                    string[] parts = line.Substring(6).Trim().Split(new char[] { ' ' }, 2);
                    layers[parts[1].Trim()] = int.Parse(parts[0]);
                }
            }
        }
    }
}
