// Stand-in for NGUI's UISlider: a progress bar the player can drag; holds its value, and a new value runs onChange
// (NGUI's list of EventDelegates, kept on UIProgressBar there).
using System.Collections.Generic;

public class UISlider : UIProgressBar
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public new float value
    {
        get
        {
            return base.value;
        }
        set
        {
            float before = base.value;
            base.value = value;
            if (base.value != before)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }
}
