/*
 * Holds the garden missions loaded from the server in a shared list. Refresh empties and refills
 * it on success and leaves it untouched on failure; the callback runs either way.
 * NotificationManager reads Missions() to schedule its mission-finished notification, so it sees
 * only missions loaded by an earlier Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

public class GardenMissionManager
{
    public static readonly GardenMissionManager Instance = new GardenMissionManager();

    private readonly List<GardenMission> _missions = new List<GardenMission>();

    public List<GardenMission> Missions()
    {
        return _missions;
    }

    public int FinishCount()
    {
        // Counts the missions for which GardenMissionExtension.Ended returns true.
        return _missions.Count(GardenMissionExtension.Ended);
    }

    public void Refresh(Action callback = null)
    {
        Debug.Log("Refresh garden missions");

        DofusPetsApi.Instance.GardenMissionList()
            .OnSuccess(result =>
            {
                Clear();
                _missions.AddRange(result);
                if (callback != null) callback();
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load garden missions : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) callback();
            })
            .Call();
    }

    public void Clear()
    {
        _missions.Clear();
    }
}
