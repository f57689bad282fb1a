// Stand-in for the Unity engine (UnityEngine): materials and shaders, keeping their property values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer owner;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> v in source.values) values[v.Key] = v.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// Reports _Color and _MainTex for any shader, even a null one; in Unity the answer depends
        /// on the properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) { return values.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_Offset"] = value; }

        T Get<T>(string name, T fallback)
        {
            object v;
            return values.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }
    }
}
