// Stand-in for NGUI's TweenAlpha: the fade ends at once, setting the widget's alpha to the end value.
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = go.GetComponent<TweenAlpha>();
        if (tween == null)
        {
            tween = go.AddComponent<TweenAlpha>();
        }
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = alpha;
        }
        return tween;
    }
}
