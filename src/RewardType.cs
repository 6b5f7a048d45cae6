// Kind of one reward shown when a chest opens.
public enum RewardType
{
    STAR,
    MEDAL,
    CARD,
    NEWCARD
}
