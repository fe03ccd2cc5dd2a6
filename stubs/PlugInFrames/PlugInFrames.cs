// Support for the plug-in stand-ins (not itself a stand-in): runs their deferred work (task
// completions, store/ad/sign-in callbacks) on the frame thread during a later engine frame, and
// clears every plug-in stand-in's state for EngineHost.Reset.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace StandIns
{
    internal static class PlugInFrames
    {
        private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        static PlugInFrames()
        {
            EngineHost.FrameHooks += Update;
        }

        /// <summary>Runs the action in the plug-in hook of the next engine frame.</summary>
        internal static void NextFrame(Action action)
        {
            lock (queue)
            {
                queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
            }
        }

        /// <summary>A task that gets the result of the function during the next frame, or its exception.
        /// The task's continuations so run on the frame thread's scheduler when they were registered there.</summary>
        internal static Task<T> NextFrameTask<T>(Func<T> result)
        {
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
            NextFrame(() =>
            {
                try
                {
                    tcs.SetResult(result());
                }
                catch (OperationCanceledException)
                {
                    tcs.SetCanceled();
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        private static void Update()
        {
            List<Action> due = new List<Action>();
            lock (queue)
            {
                queue.RemoveAll(x =>
                {
                    if (x.Key < Time.frameCount)
                    {
                        due.Add(x.Value);
                        return true;
                    }
                    return false;
                });
            }
            foreach (Action a in due)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Clears every plug-in stand-in's running work and state (called by EngineHost.Reset).</summary>
        internal static void Reset()
        {
            lock (queue)
            {
                queue.Clear();
            }
            MovementEffects.Timing.Reset();
            LeanTween.Reset();
            Spine.AnimationState.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            UnityEngine.Advertisements.Advertisement.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
            Facebook.Unity.FB.Reset();
            Google.GoogleSignIn.Reset();
            Firebase.Auth.FirebaseAuth.Reset();
            Firebase.Database.FirebaseDatabase.Reset();
            DarkTonic.MasterAudio.MasterAudio.Reset();
        }
    }
}
