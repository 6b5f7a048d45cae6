// Page-turn animation of the notebook menu.
public enum PageType
{
    START,
    NEXT,
    BACK,
    INFO
}
