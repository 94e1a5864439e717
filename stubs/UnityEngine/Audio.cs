// Stand-in for Unity's UnityEngine.AudioClip, AudioSource and Microphone (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip's format only; no samples are held.</summary>
    public sealed class AudioClip : Object
    {
        public AudioClip() { frequency = 44100; channels = 1; }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    /// <summary>Keeps what it plays: the clip, whether it plays (for the clip's length unless looping), and one-shots.</summary>
    public sealed class AudioSource : Behaviour
    {
        private float _playStart;
        private bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return _playing ? Time.time - _playStart : 0f; } }

        /// <summary>Clips played with PlayOneShot, in order.</summary>
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && (clip == null || Time.time - _playStart >= clip.length)) _playing = false;
                return _playing;
            }
        }

        public void Play() { _playing = clip != null; _playStart = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { _playing = false; }
        public void Pause() { _playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }

        /// <summary>As in Unity: a "One shot audio" object plays the clip and is destroyed after its length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    /// <summary>No microphone here: Start gives a blank clip of the asked length and the device counts as recording until End.</summary>
    public static class Microphone
    {
        private static readonly HashSet<string> Recording = new HashSet<string>();

        public static string[] devices { get { return new string[0]; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            // As the engine: a name that is not one of the devices records nothing (null is the default device).
            if (deviceName != null && System.Array.IndexOf(devices, deviceName) < 0) return null;
            Recording.Add(deviceName ?? "");
            return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
        }

        public static void End(string deviceName) { Recording.Remove(deviceName ?? ""); }
        public static bool IsRecording(string deviceName) { return Recording.Contains(deviceName ?? ""); }
        public static int GetPosition(string deviceName) { return 0; }
    }
}
