// How a bullet's damage applies: plain, doubled on humans or vehicles or on a head shot, healing humans (AMPOOL) or repairing vehicles (ENGIN).
public enum BulletDamageType
{
    NORMAL,
    DOUBLE_HUMAN,
    DOUBLE_VEHICLE,
    HEADSHOOT,
    AMPOOL,
    ENGIN
}
