/*
 * Maps each garden mission type to its duration and holds two constants: AdTimeGain of 15 minutes
 * and MaxAdRate of 2.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;

public class GardenMissionUtils
{
    public static readonly TimeSpan AdTimeGain = TimeSpan.FromMinutes(15);
    public static readonly float    MaxAdRate  = 2f;

    public static TimeSpan DurationFrom(GardenMissionType type)
    {
        switch (type)
        {
            case GardenMissionType.H2:
                return TimeSpan.FromHours(2);
            case GardenMissionType.H6:
                return TimeSpan.FromHours(6);
            case GardenMissionType.H12:
                return TimeSpan.FromHours(12);
            case GardenMissionType.H24:
                return TimeSpan.FromHours(24);

            // Any other value throws, so a new type needs a case here before DurationFrom, and the
            // looter's kamas roll, can use it.
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }
}
