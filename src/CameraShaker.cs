/*
 * Asks the camera manager to shake each time this object is enabled.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    void OnEnable()
    {
        CameraManager.Instance.Shake();
    }
}
