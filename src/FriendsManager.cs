/*
 * Holds the player's pending friend requests in a shared list that Refresh replaces wholesale with
 * the server's answer. Requests returns that live list, so callers see later refreshes and clears.
 * The callback runs after both success and failure, and a failure leaves the previous contents in
 * place.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

public class FriendsManager
{
    public static readonly FriendsManager Instance = new FriendsManager();

    private readonly List<Friend> _requests = new List<Friend>();

    public List<Friend> Requests()
    {
        return _requests;
    }

    public void Refresh(Action callback = null)
    {
        Debug.Log("Refresh friend requests");

        DofusPetsApi.Instance.FriendsRequests()
            .OnSuccess(result =>
            {
                Clear();
                _requests.AddRange(result);
                if (callback != null) callback();
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load Friend requests : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) callback();
            })
            .Call();
    }

    public void Clear()
    {
        _requests.Clear();
    }
}
