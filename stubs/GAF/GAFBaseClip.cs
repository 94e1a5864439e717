// Stand-in for GAF's movie clips (GAFInternal.Core, GAF.Core): play frames and named sequences over game time.
using System;
using UnityEngine;
using GAFInternal.Assets;
using GAFInternal.Data;

namespace GAFInternal.Core
{
    public enum GAFWrapMode { Once, Loop }

    [Serializable]
    public class GAFAnimationPlayerSettings
    {
        public bool playAutomatically = true;
        public bool hasIndividualMaterial;
        public GAFWrapMode wrapMode = GAFWrapMode.Loop;
        public float targetSpeed = 1f;
        public Color animationColorMultiplier = Color.white;
        public Vector4 animationColorOffset = Vector4.zero;
    }

    public interface IGAFMovieClip
    {
        event Action<IGAFMovieClip> on_start_play;
        event Action<IGAFMovieClip> on_stop_play;
        void play();
        void pause();
        void stop();
        void gotoAndStop(uint frameNumber);
        void gotoAndPlay(uint frameNumber);
        void setSequence(string sequenceName, bool playImmediately);
        void setDefaultSequence(bool playImmediately);
        uint sequenceNameToIndex(string sequenceName);
        string sequenceIndexToName(uint index);
        uint getCurrentFrameNumber();
        uint getFramesCount();
        float duration();
        bool isPlaying();
        void setAnimationWrapMode(GAFWrapMode mode);
        GAFWrapMode getAnimationWrapMode();
    }

    public abstract class GAFBaseClip : MonoBehaviour, IGAFMovieClip
    {
        GAFAnimationAssetInternal _asset;
        int _timelineID;
        GAFAnimationPlayerSettings _settings = new GAFAnimationPlayerSettings();
        bool _initialized = true, _loaded = true, _playing, _started;
        uint _frame = 1, _from = 1, _to;
        float _frameTime;

        public event Action<IGAFMovieClip> on_start_play;
        public event Action<IGAFMovieClip> on_stop_play;

        public GAFAnimationAssetInternal asset
        {
            get
            {
                if (_asset == null)
                    _asset = ScriptableObject.CreateInstance<GAFAnimationAssetInternal>();
                return _asset;
            }
        }

        public int timelineID { get { return _timelineID; } }
        public GAFAnimationPlayerSettings settings { get { return _settings; } set { _settings = value ?? new GAFAnimationPlayerSettings(); } }
        public bool isInitialized { get { return _initialized; } }
        public bool isLoaded { get { return _loaded; } }
        public uint internalFrameNumber { get { return _frame; } }

        GAFTimelineData Timeline { get { return asset.getTimeline(_timelineID); } }
        uint LastFrame { get { return _to > 0 ? _to : Math.Max(Timeline.framesCount, 1); } }

        public void clear(bool destroyChildren)
        {
            stop();
            _initialized = _loaded = false;
        }

        public void initialize(GAFAnimationAssetInternal asset, int timelineID)
        {
            _asset = asset;
            _timelineID = timelineID;
            _settings = new GAFAnimationPlayerSettings();
            _initialized = true;
        }

        public void reload()
        {
            _loaded = true;
            _from = 1;
            _to = 0;
            _frame = 1;
        }

        public void setColorAndOffset(Color color, Vector4 offset)
        {
            _settings.animationColorMultiplier = color;
            _settings.animationColorOffset = offset;
        }

        public void play()
        {
            _started = true;
            if (_playing)
                return;
            _playing = true;
            _frameTime = 0f;
            on_start_play?.Invoke(this);
        }

        public void pause() { _started = true; _playing = false; }

        public void stop()
        {
            _started = true;
            bool was = _playing;
            _playing = false;
            _frame = _from;
            if (was)
                on_stop_play?.Invoke(this);
        }

        public void gotoAndStop(uint frameNumber)
        {
            _started = true;
            _playing = false;
            _frame = Clamp(frameNumber);
        }

        public void gotoAndPlay(uint frameNumber)
        {
            _frame = Clamp(frameNumber);
            play();
        }

        public void setSequence(string sequenceName, bool playImmediately)
        {
            GAFSequenceData seq = asset.GetOrAddSequence(_timelineID, sequenceName);
            _from = seq.startFrame;
            _to = seq.endFrame;
            _playing = false;
            if (playImmediately)
                gotoAndPlay(_from);
            else
                gotoAndStop(_from);
        }

        public void setDefaultSequence(bool playImmediately)
        {
            _from = 1;
            _to = 0;
            if (playImmediately)
                gotoAndPlay(1);
            else
                gotoAndStop(1);
        }

        public uint sequenceNameToIndex(string sequenceName)
        {
            int i = asset.getSequences(_timelineID).FindIndex(s => s.name == sequenceName);
            return i < 0 ? uint.MaxValue : (uint)i;
        }

        public string sequenceIndexToName(uint index)
        {
            var list = asset.getSequences(_timelineID);
            return index < list.Count ? list[(int)index].name : null;
        }

        public uint getCurrentFrameNumber() { return _frame; }
        public uint getFramesCount() { return Math.Max(Timeline.framesCount, 1); }
        public float duration() { return getFramesCount() / GAFAnimationAssetInternal.FramesPerSecond; }
        public bool isPlaying() { return _playing; }
        public void setAnimationWrapMode(GAFWrapMode mode) { _settings.wrapMode = mode; }
        public GAFWrapMode getAnimationWrapMode() { return _settings.wrapMode; }

        uint Clamp(uint frame) { return Math.Min(Math.Max(frame, _from), LastFrame); }

        void Start()
        {
            if (!_started && _settings.playAutomatically)
                play();
        }

        // Moves on by whole frames of game time; a Once sequence stops on its last frame.
        void Update()
        {
            if (!_playing)
                return;
            _frameTime += Time.deltaTime * GAFAnimationAssetInternal.FramesPerSecond * _settings.targetSpeed;
            while (_playing && _frameTime >= 1f)
            {
                _frameTime -= 1f;
                if (_frame < LastFrame)
                {
                    _frame++;
                }
                else if (_settings.wrapMode == GAFWrapMode.Loop)
                {
                    _frame = _from;
                }
                else
                {
                    _playing = false;
                    on_stop_play?.Invoke(this);
                }
            }
        }
    }
}

namespace GAF.Core
{
    using GAFInternal.Core;

    public class GAFMovieClip : GAFBaseClip { }

    public class GAFBakedMovieClip : GAFBaseClip { }
}
