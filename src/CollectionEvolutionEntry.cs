using System.Collections.Generic;

/// <summary>
/// An age and evolution reached by a breed, with the mini-games it unlocked. Entries are equal by
/// age and evolution.
/// </summary>
public class CollectionEvolutionEntry
{
    public int Age;
    public int Evolution;
    public List<long> UnlockedGameIds = new List<long>();

    public override bool Equals(object obj)
    {
        var other = obj as CollectionEvolutionEntry;
        return other != null && other.Age == Age && other.Evolution == Evolution;
    }

    public override int GetHashCode()
    {
        return Age * 31 + Evolution;
    }
}
