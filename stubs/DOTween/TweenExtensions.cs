// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (chained settings and control of a tween).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.isSequenced) t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.started)
                return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null)
                return t;
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t == null)
                return t;
            t.SetEase(ease);
            t.overshoot = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t == null)
                return t;
            t.SetEase(ease);
            t.overshoot = amplitude;
            t.period = period;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null)
                t.easeCurve = animCurve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.AddTween(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.AddTween(s.LastInsert, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.AddTween(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Prepend(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(s.duration, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.AddCallback(atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.complete)
                t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.playing = false;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active)
                return;
            t.DoRewind(includeDelay);
            t.playing = true;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            t?.DoRewind(includeDelay);
        }

        public static void Complete(this Tween t)
        {
            t?.DoComplete();
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                t.DoComplete();
            t.DoKill();
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
        public static bool IsComplete(this Tween t) { return t != null && t.active && t.complete; }
        public static int CompletedLoops(this Tween t) { return t == null ? 0 : t.completedLoops; }

        /// <summary>
        /// DOTween's own WaitForCompletion returns a YieldInstruction backed by a coroutine, and
        /// only its overload with a bool argument gives a CustomYieldInstruction. This stub has no
        /// such overload and always returns a WaitUntil.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitUntil(() => t == null || !t.active || t.complete); }
        public static CustomYieldInstruction WaitForKill(this Tween t) { return new WaitUntil(() => t == null || !t.active); }
        public static CustomYieldInstruction WaitForElapsedLoops(this Tween t, int elapsedLoops) { return new WaitUntil(() => t == null || !t.active || t.completedLoops >= elapsedLoops); }
    }
}
