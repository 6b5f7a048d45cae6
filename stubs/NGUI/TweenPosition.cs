// Stand-in for NGUI's TweenPosition: the move ends at once, putting the object at the end position.
using UnityEngine;

public class TweenPosition : MonoBehaviour
{
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if (tween == null)
        {
            tween = go.AddComponent<TweenPosition>();
        }
        if (worldSpace)
        {
            go.transform.position = pos;
        }
        else
        {
            go.transform.localPosition = pos;
        }
        return tween;
    }
}
