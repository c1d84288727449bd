// Part of the engine stand-in (no UnityEngine counterpart): runs coroutines. A routine runs to its first yield at
// once; the frame loop resumes it when what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Routine,
            Operation
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.isDestroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    Finish(co, false);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co, true);
                    return;
                }
                if (StartWait(co, co.routine.Current))
                {
                    return;
                }
            }
        }

        // Returns false when the yielded value is already over, so the routine goes on at once.
        private static bool StartWait(Coroutine co, object yielded)
        {
            co.waitFrame = Time.frameCount;
            switch (yielded)
            {
                case null:
                    co.wait = Wait.NextFrame;
                    return true;
                case WaitForSeconds seconds:
                    co.wait = Wait.Seconds;
                    co.waitTime = Time.preciseTime + seconds.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.wait = Wait.EndOfFrame;
                    co.waitFrame = EngineLoop.BeforeEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                    return true;
                // Here the wait always lasts into a later frame. In Unity it ends after the next
                // physics step, which can come in the same frame.
                case WaitForFixedUpdate _:
                    co.wait = Wait.FixedUpdate;
                    co.waitFrame = Time.frameCount + 1;
                    return true;
                case AsyncOperation operation:
                    if (operation.isDone)
                    {
                        return false;
                    }
                    co.wait = Wait.Operation;
                    co.waitOperation = operation;
                    return true;
                case Coroutine other:
                    return WaitFor(co, other);
                case IEnumerator nested:
                    Coroutine child = new Coroutine(co.owner, nested);
                    running.Add(child);
                    co.child = child;
                    Step(child);
                    return WaitFor(co, child);
                default:
                    co.wait = Wait.NextFrame;
                    return true;
            }
        }

        private static bool WaitFor(Coroutine co, Coroutine other)
        {
            if (other.done && !other.failed)
            {
                co.child = null;
                return false;
            }
            co.wait = Wait.Routine;
            if (!other.done)
            {
                other.waiters.Add(co);
            }
            return true;
        }

        private static void Finish(Coroutine co, bool completed)
        {
            co.done = true;
            co.failed = !completed;
            running.Remove(co);
            if (!completed)
            {
                return;
            }
            foreach (Coroutine waiter in co.waiters.ToArray())
            {
                if (!waiter.done && waiter.wait == Wait.Routine)
                {
                    waiter.wait = Wait.None;
                    waiter.child = null;
                    Step(waiter);
                }
            }
            co.waiters.Clear();
        }

        internal static void Stop(Coroutine co)
        {
            while (co != null && !co.done)
            {
                co.done = true;
                running.Remove(co);
                co = co.child;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (running.Count == 0)
            {
                return;
            }
            foreach (Coroutine co in running.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    Stop(co);
                }
            }
        }

        // Resumes the routines whose wait ends in this part of the frame.
        internal static void Resume(Wait phase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case Wait.NextFrame:
                        ready = phase == Wait.NextFrame && Time.frameCount > co.waitFrame;
                        break;
                    case Wait.Seconds:
                        ready = phase == Wait.NextFrame && Time.frameCount > co.waitFrame && Time.preciseTime >= co.waitTime - 1E-06;
                        break;
                    case Wait.Operation:
                        ready = phase == Wait.NextFrame && co.waitOperation.isDone;
                        break;
                    case Wait.EndOfFrame:
                    case Wait.FixedUpdate:
                        ready = phase == co.wait && Time.frameCount >= co.waitFrame;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    co.wait = Wait.None;
                    co.waitOperation = null;
                    Step(co);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.done = true;
            }
            running.Clear();
        }
    }
}
