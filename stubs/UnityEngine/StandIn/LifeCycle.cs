// Stand-in for Unity's message calls (Awake, Update, OnTriggerEnter2D...) by reflection (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class LifeCycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The most derived instance method of that name with that many parameters (any access level).</summary>
        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(Flags))
                    if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsGenericMethodDefinition) { m = mi; break; }
            cache[key] = m;
            return m;
        }

        /// <summary>Calls the message if declared; an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return;
            var result = Invoke(mb, m, null);
            if (result is IEnumerator e && mb.gameObject != null) Scheduler.Start(mb, e, null);
        }

        /// <summary>Calls name(arg) or else name() when declared.</summary>
        internal static void Call(Object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, 1);
            if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
            {
                var result = Invoke(target, m, new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb) Scheduler.Start(mb, e, null);
                return;
            }
            m = Find(target.GetType(), name, 0);
            if (m != null)
            {
                var result = Invoke(target, m, null);
                if (result is IEnumerator e && target is MonoBehaviour mb) Scheduler.Start(mb, e, null);
            }
        }

        internal static void CallPlain(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m != null) Invoke(target, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }

    /// <summary>Sends a message to the enabled MonoBehaviours of an object (used by Physics2D and the host).</summary>
    internal static class Messages
    {
        internal static void Send(GameObject go, string method, object arg)
        {
            if (!Object.Alive(go)) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isOn && !mb.IsDead) LifeCycle.Call(mb, method, arg);
        }
    }
}
