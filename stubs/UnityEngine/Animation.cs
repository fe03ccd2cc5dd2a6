// Stand-in for the Unity engine's renderers and devices: Animator (records what it is asked),
// SpriteRenderer, Gizmos, GUILayout, Handheld movies. They draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float m_length;
        public float length => m_length;
    }

    /// <summary>Every call is recorded in <see cref="calls"/> ("Play:hash", "SetTrigger:hash", "SetBool:hash=value", ...).</summary>
    public class Animator : Behaviour
    {
        internal static readonly List<Animator> s_all = new List<Animator>();
        /// <summary>The length in seconds of a state at speed 1: there are no clips, so every state has this length.</summary>
        public static float StateLength = 1f;
        public readonly List<string> calls = new List<string>();

        public Animator() { s_all.Add(this); }

        // Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public Vector3 rootPosition => transform.position;

        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(int stateNameHash) => calls.Add("Play:" + stateNameHash);
        public void Play(int stateNameHash, int layer, float normalizedTime) => calls.Add("Play:" + stateNameHash + "@" + normalizedTime);

        // Every state plays for StateLength.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_length = StateLength };

        public void SetTrigger(int id) => calls.Add("SetTrigger:" + id);

        // Evaluates the animator now, so the state a Play asked for becomes the current one.
        public void Update(float deltaTime) => calls.Add("Update:" + deltaTime);

        // After the frame's Update: scripts beside an enabled animator get OnAnimatorMove.
        internal static void Move()
        {
            s_all.RemoveAll(a => a.m_destroyed);
            foreach (Animator a in s_all.ToList())
                if (a.m_go != null && a.isActiveAndEnabled)
                    foreach (MonoBehaviour mb in a.gameObject.m_components.OfType<MonoBehaviour>().ToList())
                        if (mb.isActiveAndEnabled) Lifecycle.Call(mb, "OnAnimatorMove");
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
        public bool flipX, enabled = true;
    }

    /// <summary>Records what it was asked to draw in <see cref="drawn"/>.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<string> drawn = new List<string>();
        public static void DrawSphere(Vector3 center, float radius) => drawn.Add("Sphere " + center + " r=" + radius + " " + color);
    }

    /// <summary>Records the labels that OnGUI shows in <see cref="drawn"/> (those of the last frame).</summary>
    public static class GUILayout
    {
        public static readonly List<string> drawn = new List<string>();
        public static void Label(string text) => drawn.Add(text);

        // The GUI pass of a frame.
        internal static void Pass()
        {
            drawn.Clear();
            foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToList())
                if (mb.m_started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "OnGUI");
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    /// <summary>Movies are not shown: the request is logged and recorded in <see cref="playedMovies"/>.</summary>
    public static class Handheld
    {
        public static readonly List<string> playedMovies = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (" + bgColor + ", " + controlMode + ", " + scalingMode + ")");
            playedMovies.Add(path);
            return true;
        }
    }
}
