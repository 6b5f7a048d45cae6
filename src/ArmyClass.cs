// Special role of a unit, read by damage, slot and bot rules.
public enum ArmyClass
{
    BUILD,
    CHEMICAL,
    DOCTOR,
    DROP,
    ENGINEER,
    HEADSHOOTER,
    HELICOPTER,
    JET,
    MACHINE_GUN,
    TERRORIST,
    TESLA,
    TRAP,
    TRENCH,
    VEHICLE,
    VOLLEY
}
