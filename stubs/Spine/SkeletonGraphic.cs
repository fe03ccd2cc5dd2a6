// Stand-in for the Spine runtime's UI skeleton renderer (Spine.Unity.SkeletonGraphic and
// Spine.AnimationState): draws nothing; records its skin and the animations set on it. An animation set
// without loop completes during the next frame and raises Complete; a looping one plays on.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    /// <summary>An animation playing on a track.</summary>
    public class TrackEntry
    {
        public readonly int TrackIndex;
        public readonly string AnimationName;
        public readonly bool Loop;
        internal readonly int startFrame;

        internal TrackEntry(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            Loop = loop;
            startFrame = Time.frameCount;
        }
    }

    public class AnimationState
    {
        private static readonly List<AnimationState> playing = new List<AnimationState>();

        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        internal Unity.SkeletonGraphic owner;

        /// <summary>Every animation set, in order (for tests).</summary>
        public readonly List<string> History = new List<string>();

        public event TrackEntryDelegate Complete;

        static AnimationState()
        {
            EngineHost.FrameHooks += Update;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, animationName, loop);
            tracks[trackIndex] = entry;
            History.Add(animationName);
            if (!loop && !playing.Contains(this))
            {
                playing.Add(this);
            }
            return entry;
        }

        /// <summary>Once a frame: a non-looping animation set in an earlier frame completes.</summary>
        private static void Update()
        {
            foreach (AnimationState state in playing.ToArray())
            {
                if (state.owner == null)
                {
                    playing.Remove(state);
                    continue;
                }
                foreach (TrackEntry entry in new List<TrackEntry>(state.tracks.Values))
                {
                    if (entry.Loop)
                    {
                        continue;
                    }
                    if (entry.startFrame >= Time.frameCount)
                    {
                        continue;
                    }
                    state.tracks.Remove(entry.TrackIndex);
                    if (state.Complete != null)
                    {
                        state.Complete(entry);
                    }
                }
                if (!state.HasOneShot())
                {
                    playing.Remove(state);
                }
            }
        }

        private bool HasOneShot()
        {
            foreach (TrackEntry entry in tracks.Values)
            {
                if (!entry.Loop)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Reset()
        {
            playing.Clear();
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        private AnimationState state;

        /// <summary>The skin the skeleton is built with at Initialize.</summary>
        public string initialSkinName;

        /// <summary>The skin the skeleton was last built with (for tests).</summary>
        public string SkinName { get; private set; }

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    Initialize(false);
                }
                return state;
            }
        }

        /// <summary>Builds the skeleton with initialSkinName and its animation state; overwrite builds them anew
        /// (dropping the old state's tracks and listeners).</summary>
        public void Initialize(bool overwrite)
        {
            if (state == null || overwrite)
            {
                if (state != null)
                {
                    state.owner = null;
                }
                state = new AnimationState { owner = this };
                SkinName = initialSkinName;
            }
        }
    }
}
