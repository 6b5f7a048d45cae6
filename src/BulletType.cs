// Bullet role: NORMAL (0) hits enemy units; IGNORE_TRENCH passes over trenches.
public enum BulletType
{
    NORMAL,
    IGNORE_TRENCH
}
