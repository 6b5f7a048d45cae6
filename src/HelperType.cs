// Aim helper kind; BALLISTA (0, the default) follows the pointer, other values release at once.
public enum HelperType
{
    BALLISTA
}
