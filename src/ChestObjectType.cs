// State of a chest slot: locked, unlocking, ready to open.
public enum ChestObjectType
{
    CLOSE,
    OPENING,
    OPEN
}
