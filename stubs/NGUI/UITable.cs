// Stand-in for NGUI's UITable: nothing is laid out on screen here, so Reposition leaves the children as they are.
using UnityEngine;

public class UITable : MonoBehaviour
{
    public void Reposition()
    {
    }
}
