// Stand-in for FMOD Studio's EventInstance (FMOD.Studio): a class here, since the game compares it with null. Plays nothing.
namespace FMOD.Studio
{
    public class EventInstance
    {
        public EventInstance(string path) { Path = path; Playing = true; }

        public string Path { get; }
        public bool Playing { get; internal set; }

        public void stop() { Playing = false; }
        public void release() { Playing = false; }
        public override string ToString() { return Path; }
    }
}
