using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent. Call queues an action from any thread; the queue runs in Update on the main thread.
/// Instance hosts coroutines that must outlive a scene.
/// </summary>
public class MainThread : MonoBehaviour
{
    public static MainThread Instance;

    private static readonly Queue<Action> Actions = new Queue<Action>();

    public static void Call(Action action)
    {
        lock (Actions)
        {
            Actions.Enqueue(action);
        }
    }

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (Actions)
            {
                if (Actions.Count == 0) return;
                action = Actions.Dequeue();
            }
            action();
        }
    }
}
