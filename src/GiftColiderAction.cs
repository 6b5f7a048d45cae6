/*
 * Forwards each trigger entry to OnCol, which must be assigned first.
 */
using System;
using UnityEngine;

public class GiftColiderAction : MonoBehaviour
{
    public Action<Collider> OnCol;
    private void OnTriggerEnter(Collider collider) {
        OnCol(collider);
    }
}
