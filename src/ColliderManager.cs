/*
 * Caches every active OnCol component in static fields; the helpers toggle an object and then
 * refresh the cache through action, which stays null until some ColliderManager's Awake has run.
 */
using System;
using System.Collections;
using UnityEngine;

public class ColliderManager : MonoBehaviour
{
    public static OnCol[] onColObjects;

    public static int ColitionCount;

    public static Action action;

    public void Awake()
    {

        UpdateColliders();

        action = UpdateColliders;

    }

    public void UpdateColliders()
    {
        onColObjects = FindObjectsOfType<OnCol>();
        ColitionCount = onColObjects.Length;
    }

    public static void SetActiveColider(GameObject go, bool active)
    {
        go.SetActive(active);
        action();
    }
    /// <summary>
    /// Must be started as a coroutine; the toggle waits 0.1 s of scaled time.
    /// </summary>
    public static IEnumerator SetActiveColiderByDelay(GameObject go, bool active)
    {
        yield return new WaitForSeconds(.1f);
        go.SetActive(active);
        action();
    
    }


}
