/*
 * A countdown that callers advance with Tick, by the frame's delta time unless a delta is passed.
 * The timeout is either fixed or a function that is read again on each restart.
 */
using System;
using UnityEngine;

public class SimpleTimer
{
    private Func<float> timeoutFun;

    private float remaining;

    public SimpleTimer(float timeout)
    {
        RestartWith(timeout);
    }

    public SimpleTimer(Func<float> fn)
    {
        RestartWith(fn);
    }

    public bool Tick(float delta = -1.0f)
    {
        if (delta == -1.0f)
        {
            delta = Time.deltaTime;
        }

        // The value is clamped at zero so the exact comparisons work: a timeout of 2 ticked by 0.5
        // four times reaches exactly 0 and returns true.
        remaining = Mathf.Max(0.0f, remaining - delta);
        return remaining == 0.0f;
    }

    public bool Completed()
    {
        return remaining == 0.0f;
    }

    public void Restart()
    {
        remaining = timeoutFun();
    }

    public void RestartWith(Func<float> fn)
    {
        timeoutFun = fn;
        remaining = timeoutFun();
    }

    public void RestartWith(float timeout)
    {
        timeoutFun = () => timeout;
        remaining = timeout;
    }

    public override string ToString()
    {
        return $"Timer(remaining={remaining})";
    }
};
