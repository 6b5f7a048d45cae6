// Stand-in for NGUI's UIScrollView: nothing scrolls on screen here, so ResetPosition leaves the content as it is.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}
