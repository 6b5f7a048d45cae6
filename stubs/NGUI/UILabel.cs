// Stand-in for NGUI's UILabel: a text widget that holds its text and text modifier.
public class UILabel : UIWidget
{
    public enum Modifier
    {
        None,
        Rtl,
    }

    public string text = "";
    public Modifier modifier = Modifier.None;

    // Meant as a UIPopupList.onChange handler: shows the popup's chosen value.
    public void SetCurrentSelection()
    {
        if (UIPopupList.current != null)
        {
            text = UIPopupList.current.value;
        }
    }
}
