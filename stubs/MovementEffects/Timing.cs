// Stand-in for the MovementEffects coroutine plug-in (MovementEffects.Timing): a small scheduler
// over the engine's frames. A coroutine yields the time to resume at (WaitForSeconds), 0 for the
// next frame (WaitForOneFrame), or NaN after WaitUntilDone has told the scheduler what to wait for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public struct CoroutineHandle
    {
        internal readonly int id;
        internal CoroutineHandle(int id) { this.id = id; }

        /// <summary>True while the coroutine it names is running.</summary>
        public bool IsValid { get { return Timing.IsRunning(this); } }
    }

    public static class Timing
    {
        private class Routine
        {
            public int id;
            public IEnumerator<float> enumerator;
            public float resumeAt;
            public Func<bool> waitUntil;
            public int lastStepFrame;
            public bool killed;
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Stack<Routine> stepping = new Stack<Routine>();
        private static int nextId = 1;

        public const float WaitForOneFrame = 0f;

        static Timing()
        {
            EngineHost.FrameHooks += Update;
        }

        /// <summary>
        /// Every coroutine runs in the one frame hook, and RunCoroutine takes no segment. MEC's
        /// Timing differs: its RunCoroutine can also take a Segment, such as FixedUpdate or
        /// LateUpdate, to choose when the coroutine runs.
        /// </summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            Routine r = new Routine { id = nextId++, enumerator = coroutine };
            routines.Add(r);
            Step(r);
            return new CoroutineHandle(r.id);
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        /// <summary>The running coroutine resumes once the given one has ended.</summary>
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (!IsRunning(otherCoroutine))
            {
                return WaitForOneFrame;
            }
            return Wait(() => !IsRunning(otherCoroutine));
        }

        /// <summary>The running coroutine resumes once the engine operation is done.</summary>
        public static float WaitUntilDone(AsyncOperation operation)
        {
            return Wait(() => operation.isDone);
        }

        public static void KillCoroutines(CoroutineHandle handle)
        {
            Routine r = routines.Find(x => x.id == handle.id);
            if (r != null)
            {
                r.killed = true;
                if (!stepping.Contains(r))
                {
                    End(r);
                }
            }
        }

        internal static bool IsRunning(CoroutineHandle handle)
        {
            return handle.id != 0 && routines.Exists(x => x.id == handle.id && !x.killed);
        }

        private static float Wait(Func<bool> condition)
        {
            if (stepping.Count == 0)
            {
                throw new InvalidOperationException("WaitUntilDone is only yielded from a running coroutine");
            }
            stepping.Peek().waitUntil = condition;
            return float.NaN;
        }

        private static void Step(Routine r)
        {
            r.lastStepFrame = Time.frameCount;
            r.waitUntil = null;
            stepping.Push(r);
            bool more;
            try
            {
                more = r.enumerator.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            finally
            {
                stepping.Pop();
            }
            if (!more || r.killed)
            {
                End(r);
                return;
            }
            float wait = r.enumerator.Current;
            r.resumeAt = float.IsNaN(wait) ? float.MaxValue : wait;
        }

        private static void End(Routine r)
        {
            r.killed = true;
            routines.Remove(r);
        }

        /// <summary>Once a frame: resumes each coroutine whose wait is over (never twice in one frame).</summary>
        private static void Update()
        {
            bool progressed = true;
            while (progressed)
            {
                progressed = false;
                foreach (Routine r in routines.ToArray())
                {
                    if (r.killed || r.lastStepFrame == Time.frameCount)
                    {
                        continue;
                    }
                    bool ready = r.waitUntil != null ? r.waitUntil() : Time.time >= r.resumeAt;
                    if (ready)
                    {
                        Step(r);
                        progressed = true;
                    }
                }
            }
        }

        /// <summary>Drops every coroutine (engine reset).</summary>
        internal static void Reset()
        {
            routines.Clear();
            stepping.Clear();
        }
    }
}
