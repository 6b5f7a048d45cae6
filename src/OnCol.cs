/*
 * Distance-based trigger detection on TrueSync positions, polled by a coroutine each frame rather
 * than by physics. Each instance compares itself with every entry registered in
 * ColliderManager.onColObjects and fires hitAction once when their radii overlap. Contacts are
 * remembered in lastCol, so the callback does not repeat until the other object goes inactive or
 * RemoveAllCol clears the list.
 */
using TrueSync;
using UnityEngine;
using System.Collections;
using System;
[RequireComponent(typeof(TSTransform))]
public class OnCol : MonoBehaviour
{

    public float radius;

    [HideInInspector]
    public TSTransform tSTransform;

    /// <summary>
    /// Starts as an empty delegate, so invoking it with no subscribers does nothing instead of
    /// throwing.
    /// </summary>
    public Action<GameObject, string> hitAction = delegate { };
    private void Awake()
    {
        tSTransform = GetComponent<TrueSync.TSTransform>();
    }
    private void OnEnable()
    {
        StartCoroutine(UpdateCorotine());
    }
    public System.Collections.Generic.List<OnCol> lastCol;
    private IEnumerator UpdateCorotine()
    {

        while (true)
        {
            // Waits one frame before each pass, so the first check runs on the frame after
            // enabling.
            yield return null;
            if (lastCol != null && lastCol.Count > 0)
            {
                for (int i = 0; i < lastCol.Count; ++i)
                {
                    if (lastCol[i] == null) continue;
                    if (!lastCol[i].gameObject.activeSelf)
                    {
                        // Dropping inactive objects lets them trigger again once they are
                        // reactivated.
                        lastCol.Remove(lastCol[i]);
                    }
                }
            }

            for (int i = 0; i < ColliderManager.ColitionCount; ++i)
            {
                if (ColliderManager.onColObjects[i] == this) continue;
                try
                {

                    // Overlap when centre distance is at most the sum of radii: radii 1 and 0.5
                    // trigger at distance 1.5.
                    if (ColliderManager.onColObjects[i].enabled && TSVector.Distance(ColliderManager.onColObjects[i].tSTransform.position, tSTransform.position) <= radius + ColliderManager.onColObjects[i].radius
                        && !lastCol.Contains(ColliderManager.onColObjects[i]))
                    {
                        lastCol.Add(ColliderManager.onColObjects[i]);
                        OnTrigger(ColliderManager.onColObjects[i]);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
    public void RemoveAllCol()
    {
        lastCol.Clear();
    }
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Drawn at the Unity transform, not the TSTransform position used for detection.
        Gizmos.DrawWireSphere(transform.position, radius);
    }
    public void OnTrigger(OnCol col)
    {
        hitAction(col.gameObject, gameObject.name);
    }
}
