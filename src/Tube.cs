// The aim helper's range tube: its radius follows the drag distance.
using UnityEngine;

public class Tube : MonoBehaviour
{
    public float radius;
    public float thikness;
}
