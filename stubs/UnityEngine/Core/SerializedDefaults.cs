// Stand-in for the Unity engine (UnityEngine): the serializer's defaults for a new component. As in the
// engine, its serialized strings, arrays, lists and [Serializable] class fields are never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        // The engine stops filling nested serializable classes at this depth.
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static void Fill(object target, int depth = 0)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(t));
                }
                else if (depth < MaxDepth && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = Activator.CreateInstance(t, true);
                    Fill(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        // The serialized fields the serializer creates: public or [SerializeField], not static, readonly
        // or [NonSerialized], of a string, array, List<T> or [Serializable] plain class type.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft == typeof(string) || (ft.IsArray && ft.GetArrayRank() == 1)
                        || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        || (ft.IsClass && !ft.IsAbstract && !ft.IsGenericTypeDefinition && ft.IsDefined(typeof(SerializableAttribute), false)
                            && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(IEnumerable).IsAssignableFrom(ft)))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            fields[type] = result;
            return result;
        }
    }
}
