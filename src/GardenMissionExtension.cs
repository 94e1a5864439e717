using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;

/// <summary>
/// Timing helpers for garden missions, the twin of IncubatorExtension. End is the date the server
/// gives: the start plus the type's duration, less the time gained by ads.
/// </summary>
public static class GardenMissionExtension
{
    public static bool Ended(this GardenMission mission)
    {
        return RemainingTime(mission).TotalSeconds <= 0;
    }

    public static DateTime EndDate(this GardenMission mission)
    {
        if (!string.IsNullOrEmpty(mission.End))
        {
            return DateTime.Parse(mission.End);
        }

        // Without an end date, it is worked out from the start, the type and the ads watched.
        var type = (GardenMissionType) Enum.Parse(typeof(GardenMissionType), mission.Type);
        TimeSpan ads = TimeSpan.FromTicks(GardenMissionUtils.AdTimeGain.Ticks * mission.Ads.GetValueOrDefault());
        return DateTime.Parse(mission.Date) + GardenMissionUtils.DurationFrom(type) - ads;
    }

    public static TimeSpan RemainingTime(this GardenMission mission)
    {
        return EndDate(mission) - DateTime.Now;
    }
}
