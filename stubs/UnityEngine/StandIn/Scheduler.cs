// Stand-in for Unity's coroutine and Invoke scheduling (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal enum Phase { Fixed, Normal, EndOfFrame }

    internal static class Scheduler
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        private class Pending { public MonoBehaviour owner; public string name; public float at; public float rate; }
        private static readonly List<Pending> invokes = new List<Pending>();

        internal static int Count { get { return running.Count; } }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs the coroutine up to its next wait.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitingFor = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            object y = c.waitingFor;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            // With one fixed step per frame here, this always resumes in the fixed phase of the
            // next frame. Unity's fixed steps follow their own timestep and can run several times,
            // or not at all, within one frame.
            if (y is WaitForFixedUpdate) return phase == Phase.Fixed && Time.frameCount > c.yieldFrame;
            if (phase != Phase.Normal) return false;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone && Time.frameCount > c.yieldFrame;
            if (y is CustomYieldInstruction ci)
            {
                try { return !ci.keepWaiting; }
                catch (System.Exception e) { Debug.LogException(e); Finish(c); return false; }
            }
            if (Time.frameCount <= c.yieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.until;
            return true;
        }

        internal static void Step(Phase phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase) && !c.done) Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine, string name)
        {
            foreach (var c in running.ToArray())
                if (c.owner == owner && ((co != null && c == co) || (routine != null && c.routine == routine) || (name != null && c.methodName == name)))
                    Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running.ToArray()) if (ReferenceEquals(c.owner, owner)) Finish(c);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time, float rate)
        {
            invokes.Add(new Pending { owner = owner, name = name, at = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(p => ReferenceEquals(p.owner, owner) && (name == null || p.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Exists(p => ReferenceEquals(p.owner, owner) && (name == null || p.name == name));
        }

        internal static void RunInvokes()
        {
            foreach (var p in invokes.ToArray())
            {
                if (!Object.Alive(p.owner)) { invokes.Remove(p); continue; }
                if (Time.time < p.at || !p.owner.gameObject.activeInHierarchy) continue;
                if (p.rate > 0f) p.at += p.rate; else invokes.Remove(p);
                var m = LifeCycle.Find(p.owner.GetType(), p.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.name + " couldn't be called.");
                else LifeCycle.Invoke(p.owner, m, null);
            }
        }

        internal static bool HasWork
        {
            get { return invokes.Count > 0; }
        }
    }
}
