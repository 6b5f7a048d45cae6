// Stand-in for NGUI's UISprite: a widget that holds the name of its atlas sprite.
public class UISprite : UIWidget
{
    public string spriteName;

    // There is no atlas here, so the sprite has no native size and the widget keeps its size.
    public void MakePixelPerfect()
    {
    }
}
