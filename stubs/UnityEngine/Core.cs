// Stand-in for the Unity engine: the frame loop (EngineHost), Time, coroutines and yield instructions, Debug, Input
// and the script attributes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The one entry that the host and the tests call: runs frames, resets the engine, runs code on the frame thread.</summary>
    public static class EngineHost
    {
        public static event Action FrameHooks;
        public static readonly List<string> Log = new List<string>();
        static readonly FrameTaskScheduler s_scheduler = new FrameTaskScheduler();
        static readonly FrameContext s_context = new FrameContext();

        /// <summary>One frame of deltaTime seconds.</summary>
        public static void RunFrame(float deltaTime) => Call(() =>
        {
            s_scheduler.RunQueued();
            Input.BeginFrame();
            Time.Advance(deltaTime);
            Lifecycle.StartAndUpdate();
            Lifecycle.RunCoroutines(false);
            Lifecycle.RunInvokes();
            Animator.Move();
            FrameHooks?.Invoke();
            GUILayout.Pass();
            Lifecycle.RunCoroutines(true);
            UI.Graphic.RebuildDirty();
            SceneManagement.SceneManager.Progress();
            Lifecycle.RunDestroys();
        });

        /// <summary>Runs the action on the frame thread's task scheduler (TaskScheduler.Current is FrameTaskScheduler inside it),
        /// with the main thread's synchronization context, which posts to the next frame.</summary>
        public static void Call(Action action)
        {
            var task = new Task(action);
            var previous = SynchronizationContext.Current;
            s_scheduler.m_inline.Value = task;
            SynchronizationContext.SetSynchronizationContext(s_context);
            try { task.RunSynchronously(s_scheduler); }
            finally { s_scheduler.m_inline.Value = null; SynchronizationContext.SetSynchronizationContext(previous); }
            if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        /// <summary>Destroys every object and clears the engine's static state, for tests.</summary>
        public static void Reset()
        {
            Lifecycle.Reset();
            Resources.Clear();
            s_scheduler.Clear();
            Time.Reset();
            PlayerPrefs.Clear();
            SceneManagement.SceneManager.Reset();
            Animator.s_all.Clear();
            GUILayout.drawn.Clear();
            Gizmos.drawn.Clear();
            Handheld.playedMovies.Clear();
            UI.Graphic.s_dirty.Clear();
            Application.Reset();
            Input.Reset();
            StandIns.PlugInFrames.Reset();
            Log.Clear();
        }

        class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => new Task(() => d(state)).Start(s_scheduler);
        }

        class FrameTaskScheduler : TaskScheduler
        {
            readonly ConcurrentQueue<Task> m_queue = new ConcurrentQueue<Task>();
            internal readonly ThreadLocal<Task> m_inline = new ThreadLocal<Task>();

            protected override void QueueTask(Task task) => m_queue.Enqueue(task);
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return task == m_inline.Value && TryExecuteTask(task);
            }
            protected override IEnumerable<Task> GetScheduledTasks() => m_queue.ToArray();
            internal void RunQueued()
            {
                for (int n = m_queue.Count; n > 0 && m_queue.TryDequeue(out Task t); n--) TryExecuteTask(t);
            }
            internal void Clear() { while (m_queue.TryDequeue(out _)) { } }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Time here moves only by the deltaTime the host hands to RunFrame, never by the real
        /// clock, and there is no time scale; frameCount goes up before any script runs.
        /// </summary>
        internal static void Advance(float dt) { frameCount++; deltaTime = dt; time += dt; }
        internal static void Reset() { time = deltaTime = 0; frameCount = 0; }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of nested IEnumerators waiting on what the top one yielded.</summary>
    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        object m_wait;
        float m_resumeAt;
        int m_lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

        internal void Resume(bool endOfFrame)
        {
            // A coroutine steps at most once per frame, so one resumed in the update pass that
            // yields WaitForEndOfFrame waits for the end of the next frame, whereas Unity resumes
            // it at the end of the same frame.
            if (m_done || m_lastFrame == Time.frameCount) return;
            bool ready = m_wait switch
            {
                WaitForEndOfFrame _ => endOfFrame,
                WaitForSeconds _ => !endOfFrame && Time.time >= m_resumeAt,
                Coroutine c => !endOfFrame && c.m_done,
                AsyncOperation op => !endOfFrame && op.isDone,
                _ => !endOfFrame,
            };
            if (ready) Step();
        }

        internal void Step()
        {
            m_lastFrame = Time.frameCount;
            while (!m_done)
            {
                if (m_stack.Count == 0) { m_done = true; return; }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_done = true; return; }
                if (!moved) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                m_wait = y;
                if (y is WaitForSeconds w) m_resumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stack)
        {
            string line = type == LogType.Log ? message : "[" + type + "] " + message;
            Console.WriteLine(type == LogType.Exception ? line + "\n" + stack : line);
            EngineHost.Log.Add(line);
            Application.RaiseLog(message, stack ?? (type == LogType.Log || type == LogType.Warning ? "" : Environment.StackTrace), type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
    }

    /// <summary>
    /// Only these two keys exist here, with Unity's values; Unity's KeyCode has a member for every
    /// key.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        /// <summary>For the host and tests: the key counts as pressed down during the next frame.</summary>
        public static void SimulateKeyDown(KeyCode key) => s_pending.Add(key);
        /// <summary>
        /// No keyboard is read here: a key is down only during the one frame after SimulateKeyDown
        /// asked for it.
        /// </summary>
        internal static void BeginFrame() { s_down.Clear(); s_down.UnionWith(s_pending); s_pending.Clear(); }
        internal static void Reset() { s_pending.Clear(); s_down.Clear(); }
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public readonly string componentMenu; public readonly int componentOrder;
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Only the one-type constructor exists here; Unity's attribute also takes two or three
        /// types, kept in m_Type1 and m_Type2.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
