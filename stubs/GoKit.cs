// Stand-in for the GoKit tween library: a tween moves a RectTransform's anchoredPosition over engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal Vector2 target;

    /// <summary>
    /// Only anchoredPosition can be set on this stub's config; GoKit's GoTweenConfig also tweens
    /// other properties and takes an ease type.
    /// </summary>
    public GoTweenConfig anchoredPosition(Vector2 endValue)
    {
        target = endValue;
        return this;
    }
}

public class GoTween
{
    internal RectTransform rect;
    internal Vector2 from, to;
    internal float duration, elapsed;

    /// <summary>Stops the tween where it is.</summary>
    public void destroy() => Go.instance.tweens.Remove(this);
}

public class Go : MonoBehaviour
{
    internal static Go instance;
    internal List<GoTween> tweens = new();

    public static GoTween to(RectTransform target, float duration, GoTweenConfig config)
    {
        if (!instance) instance = new GameObject("GoKit").AddComponent<Go>();
        var tween = new GoTween { rect = target, from = target.anchoredPosition, to = config.target, duration = duration };
        instance.tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        foreach (GoTween t in tweens.ToArray())
        {
            t.elapsed += Time.deltaTime;
            float k = Math.Min(1, t.elapsed / t.duration);
            t.rect.anchoredPosition = new Vector2(t.from.x + (t.to.x - t.from.x) * k, t.from.y + (t.to.y - t.from.y) * k);
            if (k >= 1) tweens.Remove(t);
        }
    }
}
