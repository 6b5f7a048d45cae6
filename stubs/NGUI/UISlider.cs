// Stand-in for NGUI's UISlider: a progress bar the player can drag; holds its value.
public class UISlider : UIProgressBar
{
}
