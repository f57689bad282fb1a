// Stand-in for the NGUI interface kit: a callback kept as a target behaviour and a method name, or as a plain delegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;

    [NonSerialized] Callback mCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
    }

    /// <summary>
    /// True when there is something to call.
    /// </summary>
    public bool isValid
    {
        get { return (mCallback != null && mTarget is null) || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    /// <summary>
    /// True when the target behaviour is enabled (a plain delegate without a behaviour always is).
    /// </summary>
    public bool isEnabled
    {
        get
        {
            if (mTarget is null) return mCallback != null;
            return mTarget != null && mTarget.enabled;
        }
    }

    /// <summary>
    /// Calls the callback, or the named parameterless method on the target; false if there was nothing to call.
    /// </summary>
    public bool Execute()
    {
        // A copy made by Instantiate points at the new target: it calls by name.
        if (mCallback != null && !(mTarget is null) && !ReferenceEquals(mCallback.Target, mTarget)) mCallback = null;
        if (mCallback != null && (mTarget is null || mTarget != null))
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo method = null;
        for (Type t = mTarget.GetType(); t != null && method == null; t = t.BaseType)
            method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
            return false;
        }
        method.Invoke(mTarget, null);
        return true;
    }

    /// <summary>
    /// Calls every delegate of the list in order (a delegate added or removed meanwhile counts from the next call).
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null) del.Execute();
    }
}
