using System;
using System.Reflection;

// Reflection helpers the tests share: set and read a component's private (serialized) or static fields, as a scene would.
static class Fields
{
    // The named field, public or not, instance or static, declared on the type or any of its bases.
    public static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    public static void Set(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);
    public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);
    public static T Get<T>(object target, string name) => (T)Get(target, name);
    public static void SetStatic(Type type, string name, object value) => Field(type, name).SetValue(null, value);
    public static object GetStatic(Type type, string name) => Field(type, name).GetValue(null);
}
