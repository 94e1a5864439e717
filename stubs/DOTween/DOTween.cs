// Stand-in for DOTween's DOTween class, DOGetter/DOSetter and its update loop (a hidden persistent MonoBehaviour).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Drives every free-standing tween once per frame with game time (or unscaled time for SetUpdate(true)).
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.UpdateAll();
        }
    }
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _runner;

        internal static void Add(Tween t)
        {
            _tweens.Add(t);
            if (_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                _runner = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
        }

        internal static void UpdateAll()
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.active || t.isSequenced)
                    continue;
                try
                {
                    if (t.TargetDestroyed())
                        t.DoKill();
                    else if (t.playing)
                        t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: an error inside a tween or its callback was caught: " + e);
                }
            }
            _tweens.RemoveAll(t => !t.active || t.isSequenced);
        }

        // Free-standing live tweens whose target or id is the given object.
        internal static List<Tween> Find(object targetOrId)
        {
            return _tweens.FindAll(t => t.active && !t.isSequenced && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// The body is empty in this stub, so nothing is sized ahead of time; DOTween itself uses
        /// these two numbers to set the capacity of its tween pools.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Shortcuts.Make(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Shortcuts.Make(null, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween t in found)
                t.Kill(complete);
            return found.Count;
        }
    }
}
