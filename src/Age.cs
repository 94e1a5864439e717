/*
 * Holds one life stage's type, duration, maximum weight and scale. It finds neighbouring stages by
 * their position in Ages.OrderedAges. Array.IndexOf compares with Equals, which Age leaves as
 * reference identity, so only the shared instances from Ages can be located.
 */
using System;

public class Age
{
    private readonly AgeType _ageType;
    private readonly int _duration;
    private readonly float _maxWeight;
    private readonly float _scale;

    public Age(AgeType ageType, int duration, float maxWeight, float scale)
    {
        _ageType = ageType;
        _duration = duration;
        _maxWeight = maxWeight;
        _scale = scale;
    }

    public AgeType AgeType
    {
        get { return _ageType; }
    }

    public int Duration
    {
        get { return _duration; }
    }

    public float Scale
    {
        get { return _scale; }
    }

    public float MaxWeight
    {
        get { return _maxWeight; }
    }

    public Age Previous()
    {
        int index = Array.IndexOf(Ages.OrderedAges, this);
        // The first stage returns null, and Next does the same for the last, which is what ends
        // the loop in GetTotalDuration.
        if (index != 0)
            return Ages.OrderedAges[index - 1];
        return null;
    }

    public Age Next()
    {
        int index = Array.IndexOf(Ages.OrderedAges, this);
        if (index != Ages.OrderedAges.Length - 1)
            return Ages.OrderedAges[index + 1];
        return null;
    }
    
    /// <summary>
    /// Adds this stage's duration to every earlier one. For Adult that is 691200 + 518400 + 172800
    /// = 1382400.
    /// </summary>
    public long GetTotalDuration()
    {
        var duration = _duration;
        var current = this;
        while (current.Previous() != null)
        {
            current = current.Previous();
            duration += current.Duration;
        }

        return duration;
    }
}
