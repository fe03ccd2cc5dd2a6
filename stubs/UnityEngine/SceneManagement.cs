// Stand-in for the Unity engine: AsyncOperation and UnityEngine.SceneManagement (scenes have no content; loading one
// unloads the roots that aren't kept, over a few frames).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An operation that finishes on the frame thread during a later frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();
        volatile bool m_ready;
        Action m_apply;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }

        internal AsyncOperation() { s_pending.Add(this); }
        /// <summary>Marks the operation finished (from any thread); the next frame applies the result and sets isDone.</summary>
        internal void Complete(Action apply) { m_apply = apply; m_ready = true; }
        internal void Finish()
        {
            m_apply?.Invoke();
            progress = 1f;
            isDone = true;
            s_pending.Remove(this);
        }
        internal static void Tick() { foreach (AsyncOperation op in s_pending.ToList()) if (op.m_ready) op.Finish(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static string s_active = "";
        static readonly List<(AsyncOperation op, string name)> s_loading = new List<(AsyncOperation, string)>();

        public static Scene GetActiveScene() => new Scene(s_active);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_loading.Add((op, sceneName));
            return op;
        }

        public static void LoadScene(string sceneName) => Activate(sceneName);

        // Each frame a loading scene gets a third further, up to 0.9; the frame after, it is activated and done.
        internal static void Progress()
        {
            foreach (var l in s_loading.ToList())
            {
                if (l.op.progress < 0.9f) { l.op.progress = Mathf.Min(0.9f, l.op.progress + 0.3f); continue; }
                s_loading.Remove(l);
                Activate(l.name);
                l.op.Finish();
            }
            AsyncOperation.Tick();
        }

        // The roots that aren't kept (DontDestroyOnLoad) are unloaded.
        static void Activate(string name)
        {
            foreach (GameObject g in Lifecycle.s_objects.Where(g => g.transform.parent == null && !g.m_keep).ToList()) Lifecycle.DestroyNow(g);
            s_active = name;
        }

        internal static void Reset()
        {
            s_active = "";
            s_loading.Clear();
            AsyncOperation.s_pending.Clear();
        }
    }
}
