// Stand-in for the DOTween package: tweens, sequences and delayed calls, advanced by the engine
// stand-in once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only Restart exists here, so SetLoops ignores its loop type; DOTween also offers Yoyo and
    /// Incremental.
    /// </summary>
    public enum LoopType { Restart }
    /// <summary>
    /// Only two of DOTween's eases exist here, and Eased treats any ease but Linear as OutQuad.
    /// </summary>
    public enum Ease { OutQuad, Linear }

    public class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal bool unscaled, killed;
        internal Ease ease;
        internal TweenCallback onComplete;

        internal float Eased(float f) => ease == Ease.Linear ? f : f * (2 - f);
        internal virtual void Apply(float time) { }
        public void Kill() => killed = true;

        // Returns true once the tween has completed; -1 loops never completes.
        internal bool Step(float dt)
        {
            elapsed += dt;
            bool done = loops >= 0 && elapsed >= duration * loops;
            Apply(done ? duration : elapsed % duration);
            if (done)
                onComplete?.Invoke();
            return done;
        }
    }

    public class Tweener : Tween
    {
        Func<Action<float>> begin;
        Action<float> set;

        // begin takes the start value when the tween first plays and gives the setter.
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            DOTween.tweens.Add(this);
        }

        internal override void Apply(float time)
        {
            set ??= begin();
            set(Eased(duration == 0 ? 1 : time / duration));
        }
    }

    public class Sequence : Tween
    {
        List<Tween> items = new();

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add(t);
            duration += t.duration;
            return this;
        }

        internal override void Apply(float time)
        {
            time = duration * Eased(time / duration);
            foreach (var t in items)
            {
                if (time < 0)
                    break;
                t.Apply(Math.Min(time, t.duration));
                time -= t.duration;
            }
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        /// <summary>
        /// Takes Func and Action here, where DOTween's To takes its own getter and setter delegate
        /// types.
        /// </summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                float a = getter();
                return f => setter(a + (endValue - a) * f);
            });
        }

        public static void KillAll() => tweens.Clear();

        internal static void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.killed || t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                    tweens.Remove(t);
        }
    }

    public static class DOVirtual
    {
        // Unscaled by default, as DOTween's delayed calls are.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tweener(delay, () => f => { }) { unscaled = ignoreTimeScale, onComplete = callback };
    }

    public static class TweenExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Tweener DOColor(this Material m, Color to, float duration)
        {
            return new Tweener(duration, () =>
            {
                Color a = m.color;
                return f => m.color = new Color(a.r + (to.r - a.r) * f, a.g + (to.g - a.g) * f, a.b + (to.b - a.b) * f, a.a + (to.a - a.a) * f);
            });
        }
    }
}
