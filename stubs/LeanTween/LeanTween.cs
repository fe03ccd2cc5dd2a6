// Stand-in for the LeanTween tweening plug-in (DentedPixel): the tweens the game starts
// (move, moveY of a RectTransform, alphaCanvas, value), run over the engine's frames, with an
// ease and an on-complete callback; cancel stops a GameObject's tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInQuart
}

/// <summary>One running tween.</summary>
public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float passed;
    internal Action<float> apply;
    internal Action onComplete;
    internal LeanTweenType ease = LeanTweenType.linear;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineHost.FrameHooks += Update;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.position;
        return Add(gameObject, time, p => t.position = from + (to - from) * p);
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        float from = rectTrans.anchoredPosition.y;
        return Add(rectTrans.gameObject, time, p =>
        {
            Vector2 pos = rectTrans.anchoredPosition;
            pos.y = from + (to - from) * p;
            rectTrans.anchoredPosition = pos;
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = canvasGroup.alpha;
        return Add(canvasGroup.gameObject, time, p => canvasGroup.alpha = from + (to - from) * p);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, p => callOnUpdate(from + (to - from) * p));
    }

    /// <summary>Stops the GameObject's tweens where they are, without their callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(x => x.target == gameObject);
    }

    private static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        LTDescr d = new LTDescr { target = target, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    private static float Ease(LeanTweenType type, float p)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuart: return p * p * p * p;
            default: return p;
        }
    }

    /// <summary>Once a frame: advances every tween by the frame's time; a finished one completes.</summary>
    private static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
            {
                continue;
            }
            if (d.target == null)
            {
                tweens.Remove(d);
                continue;
            }
            d.passed += Time.deltaTime;
            float p = d.time <= 0f ? 1f : Math.Min(1f, d.passed / d.time);
            d.apply(Ease(d.ease, p));
            if (p >= 1f)
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                {
                    d.onComplete();
                }
            }
        }
    }

    /// <summary>Drops every tween (engine reset).</summary>
    internal static void Reset()
    {
        tweens.Clear();
    }
}
