// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here).
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Life-cycle state kept by StandIn.Engine.
        internal bool awoken, started, isOn;

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = LifeCycle.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine, null, null); }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, null, routine, null); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, null, null, methodName); }
        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(System.Type type)
        {
            var so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            so.name = "";
            LifeCycle.CallPlain(so, "Awake");
            LifeCycle.CallPlain(so, "OnEnable");
            return so;
        }

        internal static ScriptableObject CreateQuiet(System.Type type) { return (ScriptableObject)System.Activator.CreateInstance(type, true); }
    }
}
