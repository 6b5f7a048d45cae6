// The realtime server's "end" message: the player's new star and trophy totals and the rewards won.
public class EndMatchRecieveStruct
{
    public int star;
    public int trophy;
    public bool rival_surrendered;
    public Server.UserChest rewardChest;
    public TourWinReward tourReward;
}
