// Stand-in for NGUI's UIProgressBar: holds its value, kept between 0 and 1; a new value runs onChange (NGUI's list of
// EventDelegates).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private float mValue = 1f;

    public float value
    {
        get
        {
            return mValue;
        }
        set
        {
            float before = mValue;
            mValue = Mathf.Clamp01(value);
            if (mValue != before)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }
}
