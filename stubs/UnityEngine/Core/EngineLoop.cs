// Stand-in for the Unity engine (UnityEngine): the frame loop, the scene's object registry and message calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
        static MonoBehaviour[] buffer = new MonoBehaviour[256];
        static bool dirty;

        // ---- The entry points for the start program and the tests ----

        /// <summary>Steps one frame of the given (unscaled) length.</summary>
        public static void Step(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            RunStarts();
            while (Time.BeginFixedStep())
            {
                try
                {
                    int n = Snapshot();
                    for (int i = 0; i < n; i++)
                    {
                        MonoBehaviour b = buffer[i];
                        if (b.live && b.started && b.fixedUpdate != null && !b.destroyed)
                        {
                            Call(b.fixedUpdate);
                        }
                    }
                    Physics.Simulate(Time.fixedDeltaTime);
                    CoroutineRunner.Run(CoroutineWait.Fixed);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
                DestroyDue(false);
            }
            RunStarts();
            int count = Snapshot();
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = buffer[i];
                if (b.live && b.started && b.update != null && !b.destroyed)
                {
                    Call(b.update);
                }
            }
            CoroutineRunner.Run(CoroutineWait.Frame);
            count = Snapshot();
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = buffer[i];
                if (b.live && b.started && b.lateUpdate != null && !b.destroyed)
                {
                    Call(b.lateUpdate);
                }
            }
            RunGUI(count);
            CoroutineRunner.Run(CoroutineWait.EndOfFrame);
            DestroyDue(true);
            Application.FinishLoads();
            Input.EndFrame();
            Array.Clear(buffer, 0, buffer.Length);
            if (dirty)
            {
                dirty = false;
                objects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
        }

        // OnGUI: one event per key or mouse button that went down this frame, held in Event.current.
        static void RunGUI(int count)
        {
            // OnGUI runs here only once for each key or mouse button that went down this frame.
            // Unity also calls OnGUI every frame for layout and repaint events, and for key-up and
            // mouse-up events. So in this stub, a behaviour gets no OnGUI call in a frame with no
            // such press.
            foreach (KeyCode key in Input.KeysDown())
            {
                int mouse = key - KeyCode.Mouse0;
                Event.current = mouse >= 0 && mouse <= 6 ? new Event { isMouse = true, button = mouse } : new Event { isKey = true, keyCode = key };
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = buffer[i];
                    if (b.live && b.started && !b.destroyed)
                    {
                        CallMethod(b, Messages.Of(b.GetType()).onGUI, null, false);
                    }
                }
            }
            Event.current = new Event();
        }

        /// <summary>Empties the scene (every object) and resets Time, Input and the level record.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 5 && objects.Count > 0; pass++)
            {
                foreach (GameObject g in objects.ToArray())
                {
                    if (!g.destroyed && g.tr.parentTr == null)
                    {
                        DestroyNow(g);
                    }
                }
                objects.RemoveAll(g => g.destroyed);
            }
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            toDestroy.Clear();
            CoroutineRunner.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Resources.Reset();
            Physics.ResetState();
            dirty = false;
        }

        // ---- Registry ----

        internal static void Register(GameObject go)
        {
            go.registered = true;
            objects.Add(go);
            foreach (Component c in go.components)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    Register(b);
                }
            }
            foreach (Transform child in go.tr.children)
            {
                Register(child.go);
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            Messages m = Messages.Of(b.GetType());
            b.update = Bind(b, m.update);
            b.fixedUpdate = Bind(b, m.fixedUpdate);
            b.lateUpdate = Bind(b, m.lateUpdate);
            behaviours.Add(b);
        }

        static Action Bind(MonoBehaviour b, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            if (method.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), b, method);
            }
            return () => method.Invoke(b, null);
        }

        static int Snapshot()
        {
            int n = behaviours.Count;
            if (buffer.Length < n)
            {
                buffer = new MonoBehaviour[n * 2];
            }
            behaviours.CopyTo(buffer);
            return n;
        }

        static void RunStarts()
        {
            int n = Snapshot();
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = buffer[i];
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    CallMethod(b, Messages.Of(b.GetType()).start, null, true);
                }
            }
        }

        // ---- Lifetime messages ----

        // The object is active: Awake once, then OnEnable if the behaviour is enabled.
        internal static void Activate(MonoBehaviour b)
        {
            if (b.destroyed || b.go == null || !b.go.activeInHier)
            {
                return;
            }
            Messages m = Messages.Of(b.GetType());
            if (!b.awoken)
            {
                b.awoken = true;
                CallMethod(b, m.awake, null, true);
                if (b.destroyed || !b.go.activeInHier)
                {
                    return;
                }
            }
            if (b.enabledFlag && !b.live)
            {
                b.live = true;
                CallMethod(b, m.onEnable, null, true);
            }
        }

        // The behaviour is disabled: OnDisable if it was enabled and active.
        internal static void Disable(MonoBehaviour b)
        {
            if (b.live)
            {
                b.live = false;
                CallMethod(b, Messages.Of(b.GetType()).onDisable, null, false);
            }
        }

        // The object is deactivated: OnDisable, and its coroutines stop.
        internal static void Deactivate(MonoBehaviour b)
        {
            Disable(b);
            CoroutineRunner.StopWhere(b, c => true);
        }

        // ---- Destroying ----

        internal static void QueueDestroy(Object obj, float t)
        {
            toDestroy.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.Now + t : double.NegativeInfinity));
        }

        // Destroys what is due: at the end of a fixed step only what has no delay, at the frame end what is due by Time.time.
        static void DestroyDue(bool frameEnd)
        {
            while (toDestroy.Count > 0)
            {
                List<Object> due = new List<Object>();
                toDestroy.RemoveAll(p =>
                {
                    bool go = double.IsNegativeInfinity(p.Value) || (frameEnd && Time.Reached(p.Value));
                    if (go)
                    {
                        due.Add(p.Key);
                    }
                    return go;
                });
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject g = obj as GameObject;
            Component c = obj as Component;
            if (g != null)
            {
                DestroyGameObject(g);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (c != null)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g.dying)
            {
                return;
            }
            g.dying = true;
            g.RefreshActive();
            List<GameObject> tree = new List<GameObject>();
            CollectTree(g, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.awoken && !b.destroyed)
                    {
                        CoroutineRunner.StopWhere(b, r => true);
                        CallMethod(b, Messages.Of(b.GetType()).onDestroy, null, false);
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    if (!c.destroyed)
                    {
                        c.OnEngineDestroy();
                        c.destroyed = true;
                    }
                }
                go.destroyed = true;
                go.registered = false;
            }
            if (g.tr.parentTr != null)
            {
                g.tr.parentTr.children.Remove(g.tr);
            }
            dirty = true;
        }

        static void CollectTree(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform child in g.tr.children)
            {
                CollectTree(child.go, tree);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.dying)
            {
                return;
            }
            c.dying = true;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                Disable(b);
                CoroutineRunner.StopWhere(b, r => true);
                if (b.awoken)
                {
                    CallMethod(b, Messages.Of(b.GetType()).onDestroy, null, false);
                }
            }
            c.OnEngineDestroy();
            c.destroyed = true;
            c.go.components.Remove(c);
            dirty = true;
        }

        // Level loading: every root object not kept by DontDestroyOnLoad goes.
        internal static void ClearScene()
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.tr.parentTr == null && !g.keepOnLoad)
                {
                    DestroyNow(g);
                }
            }
        }

        // ---- Calling messages ----

        static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        static object CallMethod(MonoBehaviour b, MethodInfo method, object[] args, bool runCoroutine)
        {
            if (method == null)
            {
                return null;
            }
            object result = null;
            try
            {
                result = method.Invoke(b, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            IEnumerator routine = result as IEnumerator;
            if (runCoroutine && routine != null)
            {
                b.StartCoroutine(routine);
            }
            return result;
        }

        // SendMessage: every MonoBehaviour of the object, disabled ones too. True if one had the method.
        internal static bool SendTo(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed)
                {
                    continue;
                }
                Handler h = Messages.Of(b.GetType()).Pick(name, value);
                if (h != null)
                {
                    received = true;
                    CallMethod(b, h.method, h.arg == null ? null : new object[] { value }, true);
                }
            }
            return received;
        }

        // A message to every behaviour on an active object (OnLevelWasLoaded, OnApplicationQuit...).
        internal static void SendToAll(string name, object value)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.go.activeInHier)
                {
                    Handler h = Messages.Of(b.GetType()).Pick(name, value);
                    if (h != null)
                    {
                        CallMethod(b, h.method, h.arg == null ? null : new object[] { value }, true);
                    }
                }
            }
        }

        internal sealed class Handler
        {
            internal MethodInfo method;
            internal Type arg;
        }

        // The message methods of one behaviour type, found by reflection (any access, inherited too) and cached.
        internal sealed class Messages
        {
            static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            static readonly Handler[] none = new Handler[0];
            readonly Dictionary<string, Handler[]> byName = new Dictionary<string, Handler[]>();
            internal readonly MethodInfo awake, onEnable, start, update, fixedUpdate, lateUpdate, onDisable, onDestroy, onGUI;

            internal static Messages Of(Type type)
            {
                Messages m;
                if (!cache.TryGetValue(type, out m))
                {
                    m = new Messages(type);
                    cache[type] = m;
                }
                return m;
            }

            Messages(Type type)
            {
                Dictionary<string, List<Handler>> found = new Dictionary<string, List<Handler>>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.IsAbstract || mi.ContainsGenericParameters)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = mi.GetParameters();
                        if (ps.Length > 1)
                        {
                            continue;
                        }
                        List<Handler> list;
                        if (!found.TryGetValue(mi.Name, out list))
                        {
                            found[mi.Name] = list = new List<Handler>();
                        }
                        list.Add(new Handler { method = mi, arg = ps.Length == 1 ? ps[0].ParameterType : null });
                    }
                }
                foreach (KeyValuePair<string, List<Handler>> pair in found)
                {
                    byName[pair.Key] = pair.Value.ToArray();
                }
                awake = NoArg("Awake");
                onEnable = NoArg("OnEnable");
                start = NoArg("Start");
                update = NoArg("Update");
                fixedUpdate = NoArg("FixedUpdate");
                lateUpdate = NoArg("LateUpdate");
                onDisable = NoArg("OnDisable");
                onDestroy = NoArg("OnDestroy");
                onGUI = NoArg("OnGUI");
            }

            MethodInfo NoArg(string name)
            {
                foreach (Handler h in Handlers(name))
                {
                    if (h.arg == null)
                    {
                        return h.method;
                    }
                }
                return null;
            }

            Handler[] Handlers(string name)
            {
                Handler[] hs;
                return byName.TryGetValue(name, out hs) ? hs : none;
            }

            // The method a message with this value calls: one taking the value, else one taking nothing.
            internal Handler Pick(string name, object value)
            {
                Handler[] hs = Handlers(name);
                foreach (Handler h in hs)
                {
                    if (h.arg != null && (value == null ? !h.arg.IsValueType : h.arg.IsInstanceOfType(value)))
                    {
                        return h;
                    }
                }
                foreach (Handler h in hs)
                {
                    if (h.arg == null)
                    {
                        return h;
                    }
                }
                return null;
            }
        }
    }
}
