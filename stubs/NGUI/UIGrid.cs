// Stand-in for NGUI's UIGrid: nothing is laid out on screen here, so repositioning only clears the request.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public bool repositionNow;

    public void Reposition()
    {
        repositionNow = false;
    }

    private void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}
