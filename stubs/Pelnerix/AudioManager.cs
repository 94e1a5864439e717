// Stand-in for the maker's audio library (Pelnerix.OMG.Audio.AudioManager over FMOD): plays nothing, keeps the events.
using System.Collections;
using FMOD.Studio;
using UnityEngine;

namespace Pelnerix.OMG.Audio
{
    public class AudioManager
    {
        static readonly AudioManager _instance = new AudioManager();

        // The last event or snapshot started, and the last state entered, for the host and tests.
        public static EventInstance LastEvent { get; private set; }
        public static string LastState { get; private set; }

        public static AudioManager Get() { return _instance; }

        public static EventInstance Play(string path)
        {
            LastEvent = new EventInstance(path);
            return LastEvent;
        }

        public static void StopEvent(EventInstance instance)
        {
            instance?.stop();
        }

        public EventInstance PlaySnapshot(string name)
        {
            return Play("snapshot:/" + name);
        }

        public void StopSnapshot(EventInstance instance)
        {
            instance?.stop();
        }

        public IEnumerator NotifyStateEnter(string state)
        {
            LastState = state;
            yield break;
        }
    }
}
