// Stand-in for NGUI's UIPopupList: holds the chosen value; choosing a new one runs onChange with UIPopupList.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    // The popup whose onChange is running.
    public static UIPopupList current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string mValue;

    public string value
    {
        get
        {
            return mValue;
        }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            UIPopupList previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }
}
