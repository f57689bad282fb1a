// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    internal enum CoroutineWait
    {
        None,
        Frame,
        Seconds,
        Async,
        Fixed,
        EndOfFrame,
        Routine
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal CoroutineWait wait;
        internal long target;
        internal double wakeTime;
        internal AsyncOperation op;
        internal List<Coroutine> waiters;

        internal Coroutine()
        {
        }

        internal void Stop()
        {
            done = true;
            if (owner.routines != null)
            {
                owner.routines.Remove(this);
            }
        }
    }

    internal static class CoroutineRunner
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        static long fixedSteps, endOfFrames;

        internal static void Reset()
        {
            all.Clear();
            fixedSteps = endOfFrames = 0;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.go == null || !owner.go.activeInHier)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            all.Add(c);
            if (owner.routines == null)
            {
                owner.routines = new List<Coroutine>();
            }
            owner.routines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopWhere(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            if (owner.routines == null)
            {
                return;
            }
            foreach (Coroutine c in owner.routines.ToArray())
            {
                if (match(c))
                {
                    c.Stop();
                }
            }
        }

        // Runs the routine up to its next yield and records what it waits on.
        static void Resume(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    y = Start(c.owner, nested);
                    if (y == null)
                    {
                        continue;
                    }
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    c.wait = CoroutineWait.Routine;
                    if (other.waiters == null)
                    {
                        other.waiters = new List<Coroutine>();
                    }
                    other.waiters.Add(c);
                    return;
                }
                c.target = Time.frameCount + 1;
                if (y is WaitForSeconds)
                {
                    c.wait = CoroutineWait.Seconds;
                    c.wakeTime = Time.Now + ((WaitForSeconds)y).seconds;
                }
                else if (y is WaitForFixedUpdate)
                {
                    c.wait = CoroutineWait.Fixed;
                    c.target = fixedSteps + 1;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.wait = CoroutineWait.EndOfFrame;
                    c.target = endOfFrames + 1;
                }
                else if (y is AsyncOperation)
                {
                    c.wait = CoroutineWait.Async;
                    c.op = (AsyncOperation)y;
                }
                else
                {
                    c.wait = CoroutineWait.Frame;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Stop();
            if (c.waiters != null)
            {
                foreach (Coroutine w in c.waiters.ToArray())
                {
                    if (!w.done && w.wait == CoroutineWait.Routine)
                    {
                        w.wait = CoroutineWait.None;
                        Resume(w);
                    }
                }
            }
        }

        // Resumes the coroutines whose wait ends at this point of the frame (Frame, Fixed or EndOfFrame).
        internal static void Run(CoroutineWait phase)
        {
            if (phase == CoroutineWait.Fixed)
            {
                fixedSteps++;
            }
            else if (phase == CoroutineWait.EndOfFrame)
            {
                endOfFrames++;
            }
            if (all.Count == 0)
            {
                return;
            }
            long frame = Time.frameCount;
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                bool ready;
                switch (c.wait)
                {
                    case CoroutineWait.Frame:
                        ready = phase == CoroutineWait.Frame && frame >= c.target;
                        break;
                    case CoroutineWait.Seconds:
                        ready = phase == CoroutineWait.Frame && frame >= c.target && Time.Reached(c.wakeTime);
                        break;
                    case CoroutineWait.Async:
                        ready = phase == CoroutineWait.Frame && frame >= c.target && c.op.isDone;
                        break;
                    case CoroutineWait.Fixed:
                        ready = phase == CoroutineWait.Fixed && fixedSteps >= c.target;
                        break;
                    case CoroutineWait.EndOfFrame:
                        ready = phase == CoroutineWait.EndOfFrame && endOfFrames >= c.target;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    c.wait = CoroutineWait.None;
                    Resume(c);
                }
            }
            if (phase == CoroutineWait.EndOfFrame)
            {
                all.RemoveAll(c => c.done);
            }
        }
    }
}
