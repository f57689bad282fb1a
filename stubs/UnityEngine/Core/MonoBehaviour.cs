// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Engine state (not copied by Instantiate).
        internal bool awoken, live, started;
        internal Action update, fixedUpdate, lateUpdate;
        internal List<Coroutine> routines;

        internal void ClearEngineState()
        {
            awoken = live = started = false;
            update = fixedUpdate = lateUpdate = null;
            routines = null;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- CoroutineRunner ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineLoop.CallNamed(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this))
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.StopWhere(this, c => c.routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineRunner.StopWhere(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopWhere(this, c => true);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }

        public bool IsInvoking()
        {
            return EngineLoop.invokes.Exists(i => ReferenceEquals(i.owner, this));
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }
    }
}
