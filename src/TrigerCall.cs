/*
 * Pushes this object out of triggers along the contact normal. On entry the push is the other
 * body's displacement this step projected onto the normal, plus a 0.05 margin. While they overlap,
 * it is 2 units per second scaled by the synced delta time.
 */
using TrueSync;
using UnityEngine;

public class TrigerCall : TrueSyncBehaviour
{

    public void OnSyncedTriggerEnter(TSCollision other)
    {
        TSVector targetOrg = (other.transform.position - other.transform.lastPosition);
        TSVector normal = other.contacts[0].normal;

        // inversa se for oposto ao pushdir
        if (TSVector.Dot(targetOrg, normal) < 0)
            normal *= -1;

        normal.Normalize();


        TSVector dir = (0.05 + TSVector.Dot(targetOrg, normal)) * normal;

        tsTransform.position += dir;

    }

    public void OnSyncedTriggerStay(TSCollision other)
    {
        // The flip below makes the normal point from the other body toward this one.
        TSVector targetOrg = (tsTransform.position - other.transform.position);
        TSVector normal = other.contacts[0].normal;

        // inversa se for oposto ao pushdir
        if (TSVector.Dot(targetOrg, normal) <= 0)
            normal *= -1;

        normal.Normalize();

        TSVector dir = 2 * TrueSyncManager.DeltaTime * normal;

        tsTransform.position += dir;
    }
}
