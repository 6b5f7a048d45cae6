// How a unit is aimed: drag an aim helper, tap a target, or not at all.
public enum DragType
{
    DRAGABLE,
    POINT,
    OTHER
}
