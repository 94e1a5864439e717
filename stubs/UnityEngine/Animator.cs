// Stand-in for Unity's UnityEngine.Animator (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps its parameters (a set trigger reads as true until reset) and the last state played; no animation runs.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        internal string currentState = "";

        private Dictionary<string, object> Parameters { get { return _parameters; } }

        public void SetTrigger(string name) { Parameters[name] = true; }
        public void ResetTrigger(string name) { Parameters.Remove(name); }
        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public bool GetBool(string name) { object v; return Parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
        public int GetInteger(string name) { object v; return Parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public float GetFloat(string name) { object v; return Parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        public void Play(string stateName) { currentState = stateName; }
        public void Play(string stateName, int layer) { currentState = stateName; }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored here, while Unity plays the state on
        /// that layer from that point in its clip.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
    }
}
