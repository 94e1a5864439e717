/*
 * Holds the game actions returned by PelnerixApi's AvailableWithApiKey call, keeping only those
 * that carry a GameId. Refresh rebuilds the list on success, keeps it on failure, and calls the
 * callback in both cases. RemoveAction drops one entry from the same list that GameActions
 * returns.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;

public class GiftRequestManager
{
    public static readonly GiftRequestManager Instance = new GiftRequestManager();

    private readonly List<GameActionsAccountAvailable> _gameActions = new List<GameActionsAccountAvailable>();


    public List<GameActionsAccountAvailable> GameActions()
    {
        return _gameActions;
    }

    public void Refresh(Action callback = null)
    {
        PelnerixApi.Instance.AvailableWithApiKey()
            .OnSuccess(result =>
            {
                Clear();
                // Entries with a null GameId are skipped.
                foreach (GameActionsAccountAvailable gameActionsAccountAvailable in result.Data)
                {
                    if (gameActionsAccountAvailable.GameId != null)
                        _gameActions.Add(gameActionsAccountAvailable);
                }

                if (callback != null) callback();
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load GameAction : " + e.ErrorCode + " > " + e.ErrorContent);
                if (callback != null) callback();
            })
            .Call();
    }

    public void Clear()
    {
        _gameActions.Clear();
    }

    public void RemoveAction(GameActionsAccountAvailable giftPanelAction)
    {
        // Removes the first entry equal to the argument; nothing happens if it is absent.
        _gameActions.Remove(giftPanelAction);
    }
}
