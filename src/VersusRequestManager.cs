/*
 * Keeps the versus requests from DofusPetsApi.VersusRequestList. Each successful Refresh replaces
 * the list's contents, and Requests returns that same list object. The optional callback runs
 * after success and failure alike.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;

using System;
using System.Collections.Generic;
using UnityEngine;

public class VersusRequestManager {
    public static readonly VersusRequestManager Instance = new VersusRequestManager();

    private readonly List<VersusRequest> _requests = new List<VersusRequest>();

    public List<VersusRequest> Requests() {
        return _requests;
    }

    public void Refresh(Action callback = null) {
        Debug.Log("Refresh versus requests");
        DofusPetsApi.Instance.VersusRequestList()
            .OnSuccess(result => {
                // Cleared only once new data has arrived, so a failed refresh keeps the previous
                // requests.
                Clear();
                _requests.AddRange(result);
                if (callback != null) {
                    callback.Invoke();
                }
            })

            .OnError(e => {
                Debug.LogWarning("Unable to load Versus requests : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) {
                    callback.Invoke();
                }
            })
            .Call();
    }

    public void Clear() {
        _requests.Clear();
    }
}
