// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): tweens move their values over game time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of DOTween's eases exist here; DOTween also has the sine, cubic, quart, quint,
    /// expo and circ families, among others.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InBack, OutBack, InOutBack, InElastic, OutElastic, OutBounce, InOutBounce, InOutFlash }

    /// <summary>
    /// DOTween's Incremental loop type does not exist in this stub.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween also has WorldAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, elapsedDelay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal float overshoot = 1.70158f, period;
        internal bool active = true, playing = true, started, complete, autoKill = true;
        internal bool isIndependentUpdate, isRelative, isSequenced, loopFresh = true;
        internal TweenCallback onComplete, onUpdate, onStart, onKill, onStepComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal abstract void Startup();
        // Shows the tween at a time within one loop (already turned around for yoyo loops).
        internal abstract void ApplyAt(float time, float fromTime, bool fire);

        internal bool TargetDestroyed()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        void StartIfNeeded()
        {
            if (started)
                return;
            started = true;
            Startup();
            onStart?.Invoke();
        }

        bool Backwards(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }

        // One update of a free-standing tween by dt seconds: delay, loops, callbacks, completion.
        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                    return;
                dt = elapsedDelay - delay;
            }
            StartIfNeeded();
            float remaining = dt;
            while (active && playing)
            {
                float from = position;
                bool back = Backwards(completedLoops);
                if (remaining < duration - position)
                {
                    position += remaining;
                    ApplyAt(back ? duration - position : position, back ? duration - from : from, !back);
                    break;
                }
                remaining -= duration - position;
                position = duration;
                ApplyAt(back ? 0f : duration, back ? duration - from : from, !back);
                completedLoops++;
                onStepComplete?.Invoke();
                if (loops >= 0 && completedLoops >= loops)
                {
                    onUpdate?.Invoke();
                    Finish();
                    return;
                }
                position = 0f;
                NewLoop();
                if (duration <= 0f)
                    break;
            }
            onUpdate?.Invoke();
        }

        internal virtual void NewLoop() { loopFresh = true; }

        // Shows a tween nested in a sequence at its own elapsed time (loops included).
        internal void GotoNested(float local)
        {
            StartIfNeeded();
            int n = Math.Max(loops, 1);
            float full = duration * n, pos = duration;
            int loop = n - 1;
            if (duration > 0f && local < full)
            {
                loop = (int)(local / duration);
                pos = local - loop * duration;
            }
            ApplyAt(Backwards(loop) ? duration - pos : pos, 0f, false);
            onUpdate?.Invoke();
            if (local >= full && !complete)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }

        internal float NestedDuration { get { return duration * Math.Max(loops, 1); } }

        void Finish()
        {
            complete = true;
            playing = false;
            try { onComplete?.Invoke(); }
            finally { if (autoKill) DoKill(); }
        }

        internal void DoComplete()
        {
            if (!active || complete || loops < 0)
                return;
            StartIfNeeded();
            completedLoops = loops;
            position = duration;
            ApplyAt(Backwards(loops - 1) ? 0f : duration, 0f, false);
            onUpdate?.Invoke();
            Finish();
        }

        internal void DoKill()
        {
            if (!active)
                return;
            active = false;
            playing = false;
            KillNested();
            onKill?.Invoke();
        }

        internal virtual void KillNested() { }

        internal void DoRewind(bool includeDelay)
        {
            if (!active)
                return;
            playing = false;
            complete = false;
            completedLoops = 0;
            position = 0f;
            loopFresh = true;
            if (includeDelay)
                elapsedDelay = 0f;
            if (started)
                RewindVisuals();
        }

        internal virtual void RewindVisuals() { ApplyAt(0f, 0f, false); }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        // startup captures the start value; apply shows the eased fraction (0 at start, 1 at the end).
        internal Tweener(object target, float duration, Action startup, Action<float> apply) : base(target, duration)
        {
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() { startup?.Invoke(); }

        internal override void ApplyAt(float time, float fromTime, bool fire)
        {
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            apply(easeCurve != null ? easeCurve.Evaluate(t) : EaseFunctions.Evaluate(ease, t, overshoot, period));
        }
    }

    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
        }

        readonly List<Item> _items = new List<Item>();
        float _lastInsert;

        internal Sequence() : base(null, 0f) { }

        internal void AddTween(float at, Tween t)
        {
            if (t == null)
                return;
            at += t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.isSequenced = true;
            t.autoKill = false;
            t.playing = false;
            _lastInsert = at;
            _items.Add(new Item { At = at, Tween = t });
            duration = Math.Max(duration, at + t.NestedDuration);
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            _items.Add(new Item { At = at, Callback = cb });
            duration = Math.Max(duration, at);
        }

        internal float LastInsert { get { return _lastInsert; } }

        internal void Prepend(float interval)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                Item it = _items[i];
                it.At += interval;
                _items[i] = it;
            }
            duration += interval;
        }

        internal override void Startup() { }

        internal override void ApplyAt(float time, float fromTime, bool fire)
        {
            bool fresh = loopFresh;
            loopFresh = false;
            foreach (Item it in _items.ToArray())
            {
                if (!active)
                    return;
                if (it.Callback != null)
                {
                    if (fire && (fresh ? it.At >= fromTime : it.At > fromTime) && it.At <= time)
                        it.Callback();
                    continue;
                }
                Tween t = it.Tween;
                float local = time - it.At;
                if (t.TargetDestroyed() || (local < 0f && !t.started))
                    continue;
                if (fire && t.complete && local >= t.NestedDuration)
                    continue;
                t.GotoNested(Mathf.Clamp(local, 0f, t.NestedDuration));
            }
        }

        internal override void NewLoop()
        {
            base.NewLoop();
            if (loopType == LoopType.Restart)
                RewindVisuals();
            foreach (Item it in _items)
                if (it.Tween != null)
                    it.Tween.complete = false;
        }

        internal override void RewindVisuals()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Tween t = _items[i].Tween;
                if (t == null)
                    continue;
                t.complete = false;
                if (t.started && !t.TargetDestroyed())
                    t.GotoNested(0f);
                t.complete = false;
            }
        }

        internal override void KillNested()
        {
            foreach (Item it in _items)
                it.Tween?.DoKill();
        }
    }

    static class EaseFunctions
    {
        const float TwoPi = (float)(Math.PI * 2);

        // Only the eases the game names are shaped; InOutFlash runs linear here.
        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear:
                case Ease.InOutFlash:
                    return t;
                case Ease.InBack:
                    return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((overshoot + 1) * t + overshoot) + 1;
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    t *= 2;
                    if (t < 1)
                        return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2;
                    return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                }
                case Ease.InElastic:
                    return 1 - Elastic(1 - t, overshoot, period);
                case Ease.OutElastic:
                    return Elastic(t, overshoot, period);
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - Bounce(1 - 2 * t)) * 0.5f : Bounce(2 * t - 1) * 0.5f + 0.5f;
                default:
                    return -t * (t - 2);
            }
        }

        static float Elastic(float t, float amplitude, float period)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            if (period <= 0f)
                period = 0.3f;
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * (float)Math.Asin(1f / amplitude);
            }
            return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) + 1f;
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
