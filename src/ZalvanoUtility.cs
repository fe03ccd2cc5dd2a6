/*
 * Static helpers: a null test that also catches destroyed Unity objects and delegates aimed at
 * them, and a recursive layer setter.
 */
using System;
using UnityEngine;

public static class ZalvanoUtility
{
    /// <summary>
    /// 類似 obj == null, 但是也會找出已被Destroy的Unity物件, 以及target已被Destroy的callback
    /// </summary>
    public static bool IsNullOrDestroyed(object obj)
    {
        if (ReferenceEquals(obj, null))
        {
            return true;
        }

        if (obj is UnityEngine.Object)
        {
            // Unity's overloaded == reports a destroyed object as null even while the C# reference
            // is still set.
            return (obj as UnityEngine.Object) == null;
        }

        Delegate callback = obj as Delegate;
        if (callback != null)
        {
            foreach (Delegate item in callback.GetInvocationList())
            {
                // A single destroyed target in a multicast delegate is enough to return true;
                // static methods have a null Target and pass the check.
                if (item.Target is UnityEngine.Object && (item.Target as UnityEngine.Object) == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 設定物件與所有子物件的layer
    /// </summary>
    public static void SetAllGameObjectLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetAllGameObjectLayer(child.gameObject, layer);
        }
    }
}
