/*
 * Keeps the versus results from DofusPetsApi.VersusResultList. Each successful Refresh replaces
 * the list's contents, and Results returns that same list object. The optional callback runs after
 * success and failure alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Com.Pelnerix.Dofuspets.Swagger.Model;

public class VersusResultManager {
    public static readonly VersusResultManager Instance = new VersusResultManager();

    private readonly List<VersusResult> _results = new List<VersusResult>();

    public List<VersusResult> Results() {
        return _results;
    }

    public void Refresh(Action callback = null) {
        Debug.Log("Refresh versus results");
        DofusPetsApi.Instance.VersusResultList()
            .OnSuccess(result => {
                // Cleared only once new data has arrived, so a failed refresh keeps the previous
                // results.
                Clear();
                _results.AddRange(result);
                if (callback != null) {
                    callback.Invoke();
                }
            })

            .OnError(e => {
                Debug.LogWarning("Unable to load Versus results : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) {
                    callback.Invoke();
                }
            })
            .Call();
    }

    public void Clear() {
        _results.Clear();
    }
}
