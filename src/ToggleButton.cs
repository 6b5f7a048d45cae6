/*
 * Button wrapper whose Value setter also writes the localized value to the label; Set replaces the
 * button's click handlers with one callback.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
    [SerializeField]
    private UIButton button;
    public UISprite buttonSprite;
    [SerializeField]
    public UILabel label;
    private string _value;
    public string Value
    {
        get
        {
            return _value;
        }
        set
        {
            label.text = Localization.Get(value);
            _value = value;
        }
    }

    public void Set(EventDelegate.Callback callback)
    {
        EventDelegate.Set(button.onClick, callback);
    }
}
