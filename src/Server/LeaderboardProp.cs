// One leaderboard row from the server: the player's rank, name and score.
namespace Server
{
    public class LeaderboardProp
    {
        public int rank;
        public string name;
        public int score;
    }
}
