// Runs actions queued from any thread (socket, timer) on the main thread, in FixedUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityThread : MonoBehaviour
{
    private static UnityThread instance;
    private static readonly List<Action> queue = new List<Action>();

    /// <summary>
    /// Creates the one runner, kept across scene loads. Call it from the main thread; actions
    /// queued before it wait for it.
    /// </summary>
    public static void initUnityThread()
    {
        if (instance != null)
        {
            return;
        }
        var go = new GameObject("UnityThread");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<UnityThread>();
    }

    public static void executeInFixedUpdate(Action action)
    {
        lock (queue)
        {
            queue.Add(action);
        }
    }

    private void FixedUpdate()
    {
        Action[] actions;
        lock (queue)
        {
            if (queue.Count == 0)
            {
                return;
            }
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (var action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
