// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, tags, layers, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true;
        internal bool activeInHier;
        internal bool registered;
        internal bool keepOnLoad;
        internal bool dying;
        internal string tagName = "Untagged";
        internal int layerNum;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            objName = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            EngineLoop.Register(this);
            RefreshActive();
        }

        GameObject(string name, bool detached)
        {
            objName = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
        }

        // A GameObject outside the scene (a Resources asset, or a clone before it is placed).
        internal static GameObject CreateDetached(string name)
        {
            return new GameObject(name, true);
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get { return activeInHier; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            RefreshActive();
        }

        // Recomputes activeInHierarchy here and below, then sends Awake/OnEnable/OnDisable where it
        // changed: as in the engine, a behaviour woken by it already sees its children active.
        internal void RefreshActive()
        {
            List<GameObject> changed = new List<GameObject>();
            MarkActive(changed);
            foreach (GameObject g in changed)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null)
                    {
                        if (g.activeInHier)
                        {
                            EngineLoop.Activate(b);
                        }
                        else
                        {
                            EngineLoop.Deactivate(b);
                        }
                    }
                }
            }
        }

        void MarkActive(List<GameObject> changed)
        {
            bool parentActive = tr.parentTr == null || tr.parentTr.go.activeInHier;
            bool now = activeSelfFlag && parentActive && registered && !dying && !destroyed;
            if (now == activeInHier)
            {
                return;
            }
            activeInHier = now;
            changed.Add(this);
            foreach (Transform child in tr.children)
            {
                child.go.MarkActive(changed);
            }
        }

        public string tag
        {
            get { return tagName; }
            set
            {
                // For a tag not defined in the project, Unity throws UnityException. This stub
                // throws ArgumentException, so a catch on UnityException will not see it here.
                if (!ProjectTags.IsTag(value))
                {
                    throw new ArgumentException("Tag: " + value + " is not defined.");
                }
                tagName = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return tagName == tag;
        }

        public int layer
        {
            get { return layerNum; }
            // Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any
            // other value.
            set { layerNum = value; }
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return tr;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is read here. Unity also adds the
                // second and third types that the attribute can name.
                Type t = req.m_Type0;
                if (t != null && !t.IsAbstract && GetComponent(t) == null)
                {
                    AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            SerializedDefaults.Fill(c);
            c.go = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && registered)
            {
                EngineLoop.Register(b);
                if (activeInHier)
                {
                    EngineLoop.Activate(b);
                }
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            foreach (Component c in go.components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectDown(this, found, includeInactive);
            return found.ToArray();
        }

        static void CollectDown<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHier)
            {
                return;
            }
            Collect(go, found);
            foreach (Transform child in go.tr.children)
            {
                CollectDown(child.go, found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                if (includeInactive || t.go.activeInHier)
                {
                    Collect(t.go, found);
                }
            }
            return found.ToArray();
        }

        // ---- Finding ----

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.destroyed || !go.activeInHier)
                {
                    continue;
                }
                if (name.IndexOf('/') < 0)
                {
                    if (go.objName == name)
                    {
                        return go;
                    }
                }
                else if (go.tr.parentTr == null)
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.objName == path.Substring(0, slash))
                    {
                        Transform t = go.tr.Find(path.Substring(slash + 1));
                        if (t != null && t.go.activeInHier)
                        {
                            return t.go;
                        }
                    }
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            if (!ProjectTags.IsTag(tag))
            {
                // This is an ArgumentException here, where Unity throws UnityException for an
                // undefined tag.
                throw new ArgumentException("Tag: " + tag + " is not defined.");
            }
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (!go.destroyed && go.activeInHier && go.tagName == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        // ---- Messages ----

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineLoop.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
