/*
 * Moves the object along its local right axis at 0.2 units per second.
 */
using UnityEngine;

public class Run : MonoBehaviour
{
    void Update()
    {
        transform.position += transform.right * Time.deltaTime / 5f;
    }
}
