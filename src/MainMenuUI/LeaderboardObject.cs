/*
 * Writes one leaderboard row. The first overload takes the rank from the entry and the second uses
 * a rank given by the caller. When isTrophy is true, the score is turned into a localized rank
 * title through GameConstants.GetRank. Otherwise the label is cleared, so a reused row keeps no
 * earlier title.
 */
using UnityEngine;
using Server;

namespace MainMenuUI
{
    public class LeaderboardObject : MonoBehaviour
    {
        [SerializeField] private UILabel rankLabel = null;
        [SerializeField] private UILabel nameLabel = null;
        [SerializeField] private UILabel scoreLabel = null;
        [SerializeField] private UILabel _skillLabel = null;

        public void Set(LeaderboardProp leaderboard, bool isTrophy)
        {
            rankLabel.text = leaderboard.rank.ToString();
            nameLabel.text = leaderboard.name;
            scoreLabel.text = leaderboard.score.ToString();
            _skillLabel.text = isTrophy ? Localization.Get(GameConstants.GetRank(leaderboard.score)) : "";
        }

        public void Set(LeaderboardProp leaderboard, int rank, bool isTrophy)
        {
            rankLabel.text = rank.ToString();
            nameLabel.text = leaderboard.name;
            scoreLabel.text = leaderboard.score.ToString();
            _skillLabel.text = isTrophy ? Localization.Get(GameConstants.GetRank(leaderboard.score)) : "";
        }
    }
}
