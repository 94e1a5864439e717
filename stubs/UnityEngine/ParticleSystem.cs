// Stand-in for Unity's UnityEngine.ParticleSystem (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// Keeps play state over game time: playing from Play (or from its first use when playOnAwake) for
    /// duration seconds, or until Stop when looping; emitted particles live startLifetime seconds.
    /// Defaults: a one-shot burst of 1 s with particles of 1 s.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        private float _duration = 1f, _startLifetime = 1f, _simulationSpeed = 1f;
        private bool _loop, _playOnAwake = true, _emissionEnabled = true;
        private bool _playing, _paused;
        private float _playStart, _aliveUntil = float.NegativeInfinity;
        private int _emitted;
        private readonly object _self = new object();
        private object _wokenBy;   // not carried to a copy made by Instantiate

        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
            public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }
            public float startLifetime { get { return _ps._startLifetime; } set { _ps._startLifetime = value; } }
            public float simulationSpeed { get { return _ps._simulationSpeed; } set { _ps._simulationSpeed = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Particles emitted by Emit (the count asked for).</summary>
        public int particleCount { get { Wake(); return Time.time < _aliveUntil ? _emitted : 0; } }

        // playOnAwake: the system starts when first used on its own object (a copy starts anew).
        private void Wake()
        {
            if (ReferenceEquals(_wokenBy, _self)) return;
            _wokenBy = _self;
            _playing = false;
            _paused = false;
            _aliveUntil = float.NegativeInfinity;
            _emitted = 0;
            if (_playOnAwake && gameObject != null && gameObject.activeInHierarchy) Play();
        }

        private float End { get { return _playStart + _duration / Mathf.Max(_simulationSpeed, 0.0001f); } }

        public bool isPlaying
        {
            get
            {
                Wake();
                if (_playing && !_loop && !_paused && Time.time >= End) _playing = false;
                return _playing && !_paused;
            }
        }

        public bool isStopped { get { return !isPlaying && !_paused && !IsAlive(); } }
        public bool isPaused { get { Wake(); return _paused; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            _wokenBy = _self;
            if (_paused) { _paused = false; return; }
            _playing = true;
            _playStart = Time.time;
            _aliveUntil = Mathf.Max(_aliveUntil, _loop ? float.PositiveInfinity : End + _startLifetime);
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            Wake();
            if (_playing) _aliveUntil = Time.time + _startLifetime;
            _playing = false;
            _paused = false;
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { Wake(); _paused = true; }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { Wake(); _emitted = 0; _aliveUntil = _playing && _loop ? float.PositiveInfinity : float.NegativeInfinity; }

        public void Emit(int count)
        {
            Wake();
            _emitted = (Time.time < _aliveUntil ? _emitted : 0) + count;
            _aliveUntil = Mathf.Max(_aliveUntil, Time.time + _startLifetime);
        }

        /// <summary>True while playing or while emitted particles still live.</summary>
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return isPlaying || Time.time < _aliveUntil; }
    }
}
