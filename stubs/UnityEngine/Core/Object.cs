// Stand-in for the Unity engine (UnityEngine): the base of every engine object (null rules, Instantiate, Destroy, finding).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id;
        internal string objName = "";
        internal bool destroyed;

        public Object()
        {
            id = ++nextId;
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null)
                {
                    return c.go != null ? c.go.objName : "";
                }
                return objName;
            }
            set
            {
                Component c = this as Component;
                if (c != null)
                {
                    if (c.go != null)
                    {
                        c.go.objName = value;
                    }
                }
                else
                {
                    objName = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return id;
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineLoop.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        // ---- Finding ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type, true);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindObjectsOfType(type, false);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        static Object[] FindObjectsOfType(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.destroyed || !go.activeInHier)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        static Object Clone(Object original, bool posed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).gameObject;
            }
            if (srcRoot == null)
            {
                // An asset (material, text...): a copy of its fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.destroyed = false;
                copy.objName = original.objName + "(Clone)";
                map[original] = copy;
                CopyFields(original, copy, map);
                return copy;
            }

            Transform src = srcRoot.transform;
            GameObject root = CloneTree(srcRoot, map);
            root.objName = srcRoot.objName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                    if (pair.Key is MonoBehaviour)
                    {
                        // As in the engine, a script's copy keeps only its serialized fields; the rest are as its constructor left them.
                        FieldInfo[] unsaved = Unsaved(pair.Key.GetType());
                        object fresh = unsaved.Length > 0 ? Activator.CreateInstance(pair.Key.GetType(), true) : null;
                        foreach (FieldInfo f in unsaved)
                        {
                            f.SetValue(pair.Value, f.GetValue(fresh));
                        }
                    }
                }
            }
            Transform t = root.transform;
            if (posed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else
            {
                t.position = src.position;
                t.rotation = src.rotation;
            }
            EngineLoop.Register(root);
            root.RefreshActive();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = GameObject.CreateDetached(src.objName);
            go.tagName = src.tagName;
            go.layerNum = src.layerNum;
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t.localPos = st.localPos;
            t.localRot = st.localRot;
            t.localScl = st.localScl;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)c.MemberwiseClone();
                copy.id = ++nextId;
                copy.destroyed = false;
                copy.dying = false;
                copy.go = go;
                MonoBehaviour b = copy as MonoBehaviour;
                if (b != null)
                {
                    b.ClearEngineState();
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneTree(child.go, map);
                cc.transform.parentTr = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        // ---- Field copying for Instantiate (cached per type) ----

        static readonly Dictionary<Type, FieldInfo[]> refFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> deepStructs = new Dictionary<Type, bool>();

        static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(GameObject) || t == typeof(Transform);
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsPointer || (t.IsValueType && !NeedsDeep(t));
        }

        // A struct of our own whose fields hold references that may need remapping or copying.
        static bool NeedsDeep(Type t)
        {
            if (!t.IsValueType || t.IsPrimitive || t.IsEnum)
            {
                return false;
            }
            bool deep;
            if (deepStructs.TryGetValue(t, out deep))
            {
                return deep;
            }
            deepStructs[t] = false;
            deep = false;
            if (t.Assembly == typeof(Object).Assembly)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (ft != typeof(string) && !ft.IsPrimitive && !ft.IsEnum && (!ft.IsValueType || NeedsDeep(ft)))
                    {
                        deep = true;
                    }
                }
            }
            deepStructs[t] = deep;
            return deep;
        }

        // The instance fields (of non-engine-core types) that may hold references.
        static FieldInfo[] RefFields(Type type)
        {
            FieldInfo[] result;
            if (refFields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsPlain(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            refFields[type] = result;
            return result;
        }

        static readonly Dictionary<Type, FieldInfo[]> unsavedFields = new Dictionary<Type, FieldInfo[]>();

        // A script's fields the serializer does not keep: not public nor [SerializeField], [NonSerialized], readonly,
        // or of a type it cannot store (delegates, dictionaries, sets, interfaces, plain classes without [Serializable]).
        static FieldInfo[] Unsaved(Type type)
        {
            FieldInfo[] result;
            if (unsavedFields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Saveable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            unsavedFields[type] = result;
            return result;
        }

        static bool Saveable(Type t)
        {
            // A multidimensional array reduces to its element type and so counts as saved here,
            // whereas Unity serializes only one-dimensional arrays and List<T>.
            if (t.IsArray)
            {
                t = t.GetElementType();
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                t = t.GetGenericArguments()[0];
            }
            if (t.IsValueType)
            {
                // Every struct except Nullable counts as saved here; Unity keeps only primitives,
                // its own value types and structs marked [Serializable], so a plain struct or
                // DateTime field keeps its copied value here but is reset in Unity.
                return Nullable.GetUnderlyingType(t) == null;
            }
            return t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.Assembly == typeof(Object).Assembly && !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));
        }

        // The copy already holds every field (MemberwiseClone); references are fixed up here.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in RefFields(src.GetType()))
            {
                object v = f.GetValue(src);
                // A null field stays null in the copy; Unity gives a null field of a
                // [Serializable] plain class a new default instance when it deserializes the
                // clone.
                if (v != null)
                {
                    f.SetValue(dst, CopyValue(v, map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null)
            {
                return null;
            }
            object done;
            if (v is Object)
            {
                return map.TryGetValue(v, out done) ? done : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate)
            {
                return v;
            }
            if (t.IsValueType)
            {
                if (!NeedsDeep(t))
                {
                    return v;
                }
                object box = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(box, CopyValue(f.GetValue(v), map));
                }
                return box;
            }
            // Through map, fields sharing one list, array or [Serializable] object share one copy
            // and cycles close; Unity copies such plain objects inline per field, so shared
            // references split unless marked [SerializeReference].
            if (map.TryGetValue(v, out done))
            {
                return done;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)v;
                Array copy = (Array)a.Clone();
                map[v] = copy;
                if (!IsPlain(t.GetElementType()))
                {
                    for (int i = 0; i < a.Length; i++)
                    {
                        copy.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t, list.Count);
                map[v] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(v), map));
                    }
                }
                return copy;
            }
            return v;
        }
    }
}
