using System;

namespace Com.Pelnerix.Swf
{
    /// <summary>
    /// A sound event named in the inspector.
    /// </summary>
    [Serializable]
    public class AudioEventSimple
    {
        public string EventPath;

        public void Play()
        {
            if (!string.IsNullOrEmpty(EventPath))
            {
                global::Pelnerix.OMG.Audio.AudioManager.Play(EventPath);
            }
        }
    }
}
