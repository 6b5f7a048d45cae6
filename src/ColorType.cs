// Team colour chosen in the settings; BLUE first, the default colour.
public enum ColorType
{
    BLUE,
    RED,
    GREEN,
    BLACK
}
