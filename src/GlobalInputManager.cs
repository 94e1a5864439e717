/*
 * Keeps one instance alive across scenes. On each Escape press, it removes and runs the most
 * recently registered back action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent. A stack of one-shot Back handlers: the Back key (Escape) pops and runs the last one.
/// </summary>
public class GlobalInputManager : MonoBehaviour
{
    public static GlobalInputManager Instance;

    private readonly List<Action> _backActions = new List<Action>();

    void Awake()
    {
        if (Instance != null)
        {
            // A second copy, such as one from reloading a scene, destroys itself so that Instance
            // stays the first one.
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void OnBack(Action action)
    {
        _backActions.Add(action);
    }

    public void OnBackCancel()
    {
        // Drops the newest handler without running it; an empty stack is ignored.
        if (_backActions.Count > 0) _backActions.RemoveAt(_backActions.Count - 1);
    }

    public void Clear()
    {
        _backActions.Clear();
    }

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape) || _backActions.Count == 0) return;
        var action = _backActions[_backActions.Count - 1];
        _backActions.RemoveAt(_backActions.Count - 1);
        action();
    }
}
