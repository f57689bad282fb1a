// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines).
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

        // ---- CoroutineRunner ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this))
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopWhere(this, c => true);
        }
    }
}
