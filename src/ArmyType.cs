// Whether a unit is infantry or a vehicle.
public enum ArmyType
{
    HUMAN,
    VEHICLE
}
