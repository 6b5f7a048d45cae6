/*
 * Copies the followed transform's position after each frame's updates while run is set.
 */
using UnityEngine;

public class FireParticle : MonoBehaviour
{
    [SerializeField] Transform followTransform;
    public bool run;

    void LateUpdate()
    {
        if (!run)
            return;
        this.transform.position = followTransform.position;
    }
}
