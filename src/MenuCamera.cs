/// <summary>
/// The poses of the contest photo: for each pose index, the pet's sequence and the frame it holds.
/// </summary>
public static class MenuCamera
{
    public static readonly AnimationSequenceData[] AvailableSequences =
    {
        AnimationSequences.DefaultSequence,
        AnimationSequences.HappySequence,
        AnimationSequences.LaughSequence,
        AnimationSequences.AngrySequence,
        AnimationSequences.SadSequence,
        AnimationSequences.MockingSequence,
        AnimationSequences.WinSequence,
    };

    public static readonly int[] AvailableSequencesFrame = { 15, 15, 15, 15, 15, 15, 15 };
}
