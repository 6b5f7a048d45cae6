// Kind of a temporary effect slot on a unit.
public enum SlotType
{
    DEFENCE_BULLET,
    DEFENCE_DAMAGE,
    DEFENCE_HEAL,
    TESLA
}
