/*
 * Gives the object a random starting orientation, then moves it every frame along its local axis
 * at speed units per second.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
    public float speed = 30.0f;

    public Vector3 rotation = Vector3.forward;
    public Vector3 axis = Vector3.forward;
    private Vector3 dir;
    public bool gravity;
    //========================================
    void Start()
    {
        dir = new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
        // Scale multiplies per component, so the default forward mask keeps only a random z angle
        // between 0 and 360.
        dir.Scale(rotation);
        transform.localEulerAngles = dir;
    }
    //========================================
    void Update()
    {
        transform.Translate(axis * speed * Time.deltaTime, Space.Self);
    }
    //========================================
}
