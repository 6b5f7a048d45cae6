// Edge of the rectangle a tutorial highlight is travelling along (clockwise TOP, RIGHT, DOWN, LEFT).
public enum DirectionType
{
    TOP,
    RIGHT,
    DOWN,
    LEFT
}
