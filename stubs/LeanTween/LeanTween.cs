// Stand-in for the LeanTween tweening library: a value tween that the engine loop advances
// every frame (Engine.Step), calling setOnUpdate's action with the value, linearly from `from`
// to `to` over `time` real seconds, the last call passing exactly `to`. A tween stops early when
// its GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static List<LTDescr> m_Tweens = new List<LTDescr>();

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, from, to, time);
        m_Tweens.Add(tween);
        return tween;
    }

    internal static void Update()
    {
        foreach (LTDescr tween in m_Tweens.ToArray())
        {
            if (!tween.Advance())
            {
                m_Tweens.Remove(tween);
            }
        }
    }

    internal static void Clear()
    {
        m_Tweens.Clear();
    }
}

public class LTDescr
{
    private GameObject m_GameObject;
    private float m_From;
    private float m_To;
    private float m_Time;
    private float m_StartTime;
    private Action<float> m_OnUpdate;

    internal LTDescr(GameObject gameObject, float from, float to, float time)
    {
        m_GameObject = gameObject;
        m_From = from;
        m_To = to;
        m_Time = time;
        m_StartTime = Time.realtimeSinceStartup;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_OnUpdate = onUpdate;
        return this;
    }

    // Returns false once the tween has ended.
    internal bool Advance()
    {
        if (m_GameObject == null)
        {
            return false;
        }
        float ratio = m_Time > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - m_StartTime) / m_Time) : 1f;
        float value = ratio >= 1f ? m_To : m_From + (m_To - m_From) * ratio;
        try
        {
            m_OnUpdate?.Invoke(value);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
        return ratio < 1f;
    }
}
