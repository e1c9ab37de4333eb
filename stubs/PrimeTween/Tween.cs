// Stand-in for PrimeTween: tweens and sequences run on the loop's time, linear for every ease.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrimeTween
{
    public enum Ease { Default, Linear }

    public enum CycleMode { Restart }

    internal class Anim
    {
        internal static List<Anim> running = new();
        internal bool alive = true;
        internal float duration, time;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal List<Anim> steps;
        internal int index, cycles = 1, done;
        internal Action complete;
        internal Transform target;

        internal static Anim Run(Anim a)
        {
            running.Add(a);
            return a;
        }

        // A tween whose target is destroyed stops, as in PrimeTween.
        internal bool Gone() => steps?.Exists(s => s.Gone()) ?? target?.destroyed == true;

        internal void Reset()
        {
            time = 0;
            apply = null;
            index = 0;
            steps?.ForEach(s => s.Reset());
        }

        // Returns the time left over once this ends, or -1 while it runs.
        internal float Advance(float dt)
        {
            if (steps == null)
            {
                apply ??= begin?.Invoke();
                time += dt;
                apply?.Invoke(duration > 0 ? Mathf.Min(time / duration, 1) : 1);
                return time < duration - 1e-4f ? -1 : Mathf.Max(time - duration, 0);
            }
            while (true)
            {
                if (index == steps.Count)
                {
                    if (++done == cycles)
                    {
                        return dt;
                    }
                    Reset();
                }
                dt = steps[index].Advance(dt);
                if (dt < 0)
                {
                    return -1;
                }
                index++;
            }
        }
    }

    public struct Tween
    {
        internal Anim anim;

        static Tween Make(Transform target, float duration, Func<Action<float>> begin) =>
            new Tween { anim = Anim.Run(new Anim { target = target, duration = duration, begin = begin }) };

        public static Tween LocalPositionX(Transform target, float endValue, float duration, Ease ease = Ease.Default) =>
            LocalPosition(target, Vector3.right, endValue, duration);

        public static Tween LocalPositionY(Transform target, float endValue, float duration, Ease ease = Ease.Default) =>
            LocalPosition(target, Vector3.up, endValue, duration);

        // Moves along one local axis, leaving the others as they are.
        static Tween LocalPosition(Transform target, Vector3 axis, float endValue, float duration) =>
            Make(target, duration, () =>
            {
                float start = Vector3.Dot(target.localPosition, axis);
                return t => target.localPosition += axis * (Mathf.Lerp(start, endValue, t) - Vector3.Dot(target.localPosition, axis));
            });

        public static Tween LocalRotation(Transform target, Quaternion endValue, float duration, Ease ease = Ease.Default) =>
            Make(target, duration, () =>
            {
                var start = target.localRotation;
                return t => target.localRotation = Quaternion.Slerp(start, endValue, t);
            });

        public static Tween Scale(Transform target, float endValue, float duration, Ease ease = Ease.Default) =>
            Make(target, duration, () =>
            {
                var start = target.localScale;
                return t => target.localScale = Vector3.Lerp(start, Vector3.one * endValue, t);
            });

        internal static void Step()
        {
            foreach (var a in Anim.running.ToArray())
            {
                if (a.alive && a.Gone())
                {
                    a.alive = false;
                }
                else if (a.alive && a.Advance(Time.deltaTime) >= 0)
                {
                    a.alive = false;
                    a.complete?.Invoke();
                }
            }
            Anim.running.RemoveAll(a => !a.alive);
        }
    }

    public struct Sequence
    {
        internal Anim anim;

        public bool isAlive => anim != null && anim.alive;

        public static Sequence Create(int cycles = 1, CycleMode cycleMode = CycleMode.Restart, Ease sequenceEase = Ease.Default, bool useUnscaledTime = false) =>
            new Sequence { anim = Anim.Run(new Anim { cycles = cycles, steps = new() }) };

        public static Sequence Create(Tween firstTween) => Create().Chain(firstTween);

        public Sequence Chain(Tween tween)
        {
            Anim.running.Remove(tween.anim);
            anim.steps.Add(tween.anim);
            return this;
        }

        public Sequence ChainDelay(float duration)
        {
            anim.steps.Add(new Anim { duration = duration });
            return this;
        }

        public Sequence OnComplete<T>(T target, Action<T> onComplete)
        {
            anim.complete = () => onComplete(target);
            return this;
        }

        public void Stop() => anim?.alive = false;
    }
}
