// Stand-in for GAF's animation data (GAFInternal.Data, GAFInternal.Assets): timelines and named frame sequences.
using System.Collections.Generic;
using UnityEngine;

namespace GAFInternal.Data
{
    public class GAFSequenceData
    {
        public string name;
        public uint startFrame;
        public uint endFrame;
    }

    public class GAFTimelineData
    {
        public uint id;
        public string linkageName;
        public uint framesCount;
        public readonly List<GAFSequenceData> sequences = new List<GAFSequenceData>();
    }
}

namespace GAFInternal.Assets
{
    using GAFInternal.Data;

    // No converted animation files exist here: a sequence a clip asks for by name is added to the
    // timeline with DefaultSequenceFrames frames, so clips still play their sequences over time.
    public class GAFAnimationAssetInternal : ScriptableObject
    {
        public const uint DefaultSequenceFrames = 30;
        public const float FramesPerSecond = 30f;

        readonly List<GAFTimelineData> _timelines = new List<GAFTimelineData> { new GAFTimelineData { id = 0, linkageName = "rootTimeline" } };

        public List<GAFTimelineData> getTimelines() { return _timelines; }

        public GAFTimelineData getTimeline(int timelineID)
        {
            return _timelines.Find(t => t.id == timelineID) ?? _timelines[0];
        }

        public List<GAFSequenceData> getSequences(int timelineID)
        {
            return getTimeline(timelineID).sequences;
        }

        internal GAFSequenceData GetOrAddSequence(int timelineID, string sequenceName)
        {
            GAFTimelineData timeline = getTimeline(timelineID);
            GAFSequenceData seq = timeline.sequences.Find(s => s.name == sequenceName);
            if (seq == null)
            {
                seq = new GAFSequenceData { name = sequenceName, startFrame = timeline.framesCount + 1, endFrame = timeline.framesCount + DefaultSequenceFrames };
                timeline.sequences.Add(seq);
                timeline.framesCount = seq.endFrame;
            }
            return seq;
        }
    }
}
