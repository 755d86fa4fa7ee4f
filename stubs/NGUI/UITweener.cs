// Stand-in for NGUI 3.x's UITweener (written for this project): a tween run by its own Update on the frame loop
// (Time.deltaTime), after its delay, for its duration, once, looping or ping-ponging; onFinished is called when a
// one-shot tween ends, and the tween then turns itself off.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public float duration = 1f;
    public float delay;
    public Style style = Style.Once;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mSign = 1f;
    bool mStarted;
    float mWait;

    static float Clamp01(float v) { return Math.Max(0f, Math.Min(1f, v)); }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Clamp01(factor), isFinished);
    }

    void Update()
    {
        float delta = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mWait = delay;
        }
        if (mWait > 0f)
        {
            mWait -= delta;
            if (mWait > 0f) return;
            delta = -mWait;
            mWait = 0f;
        }

        float step = duration > 0f ? delta / duration : 1f;
        mFactor += mSign * step;
        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mSign = -mSign; }
            else if (mFactor < 0f) { mFactor = -mFactor; mSign = -mSign; }
            mFactor = Clamp01(mFactor);
        }

        if (style == Style.Once && (duration <= 0f || (mSign > 0f ? mFactor >= 1f : mFactor <= 0f)))
        {
            mFactor = mSign > 0f ? 1f : 0f;
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else Sample(mFactor, false);
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mSign = 1f;
        comp.duration = duration;
        comp.enabled = true;
        return comp;
    }
}
