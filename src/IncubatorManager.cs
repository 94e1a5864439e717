/*
 * Holds the player's incubators in a shared list that Incubators returns directly. Refresh asks
 * DofusPetsApi for the list and, on success, clears and refills it; on failure it logs a warning
 * and keeps the old contents. The optional callback runs after either outcome.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

public class IncubatorManager
{
    public static readonly IncubatorManager Instance = new IncubatorManager();

    private readonly List<Incubator> _incubators = new List<Incubator>();

    public List<Incubator> Incubators()
    {
        return _incubators;
    }

    public void Refresh(Action callback = null)
    {
        Debug.Log("Refresh incubators");

        DofusPetsApi.Instance.IncubatorList()
            .OnSuccess(result =>
            {
                Clear();
                _incubators.AddRange(result);
                if (callback != null) callback();
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load incubators : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) callback();
            })
            .Call();
    }

    public void Clear()
    {
        _incubators.Clear();
    }
}
