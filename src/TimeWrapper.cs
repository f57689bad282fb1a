using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one owner of Time.timeScale. Slow motion (WarpTime), a forced scale (OverrideTime) and
/// pauses are each held by the disposable that started them, so they nest and undo in any order:
/// the scale is the last override if any, else the product of all warps, and 0 while any pause is
/// held.
/// </summary>
public static class TimeWrapper
{
    private static readonly List<Modifier> warps = new List<Modifier>();
    private static readonly List<Modifier> overrides = new List<Modifier>();
    private static readonly List<Modifier> pauses = new List<Modifier>();

    /// <summary>
    /// The scale warps and overrides give, leaving pauses out, so it is never 0 from a pause and
    /// callers can divide Time.deltaTime by it to get real-time speed.
    /// </summary>
    public static float ModifiedTimeScale
    {
        get
        {
            if (overrides.Count > 0)
            {
                return overrides[overrides.Count - 1].Scale;
            }

            float scale = 1f;
            foreach (var warp in warps)
            {
                scale *= warp.Scale;
            }
            return scale;
        }
    }

    public static bool Paused
    {
        get { return pauses.Count > 0; }
    }

    /// <summary>
    /// Multiplies the time scale by the factor (0.5 runs at half speed) until the result is
    /// disposed.
    /// </summary>
    public static IDisposable WarpTime(float factor)
    {
        return Add(warps, factor);
    }

    /// <summary>
    /// Sets the time scale to the value, whatever warps are held, until the result is disposed.
    /// </summary>
    public static IDisposable OverrideTime(float timeScale)
    {
        return Add(overrides, timeScale);
    }

    /// <summary>
    /// Stops time until the result is disposed.
    /// </summary>
    public static IDisposable Pause()
    {
        return Add(pauses, 0f);
    }

    /// <summary>
    /// Drops every warp, override and pause and runs time at normal speed; disposing one of them
    /// afterwards does nothing.
    /// </summary>
    public static void ResetTime()
    {
        warps.Clear();
        overrides.Clear();
        pauses.Clear();
        Apply();
    }

    private static IDisposable Add(List<Modifier> list, float scale)
    {
        var modifier = new Modifier(list, scale);
        list.Add(modifier);
        Apply();
        return modifier;
    }

    private static void Apply()
    {
        Time.timeScale = Paused ? 0f : ModifiedTimeScale;
    }

    private class Modifier : IDisposable
    {
        private readonly List<Modifier> list;

        public Modifier(List<Modifier> list, float scale)
        {
            this.list = list;
            Scale = scale;
        }

        public float Scale { get; private set; }

        public void Dispose()
        {
            if (list.Remove(this))
            {
                Apply();
            }
        }
    }
}
