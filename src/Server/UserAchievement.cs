/*
 * Links an achievement definition to the player's progress and claim flag, and finds the player's
 * entry by key in User.Instance.achievements.
 */
using System.Linq;

namespace Server
{
    public class UserAchievement
    {
        public Achievement achievement;
        public int value;
        public bool has_claimed;

        /// <summary>
        /// True once progress meets or passes the target; throws if achievement is null, as it is
        /// in the empty object the lookups return on a miss.
        /// </summary>
        public bool ClaimAvailable => value >= achievement.value;

        /// <summary>
        /// Linear search by key; on a miss it falls back to FindAchievement, which searches again
        /// and returns a fresh empty UserAchievement, so callers never get null.
        /// </summary>
        public static UserAchievement FindOnUserAchievement(string key)
        {
            for (var i = 0; i < User.Instance.achievements.Count; i++)
            {
                if (User.Instance.achievements[i].achievement.key == key)
                    return User.Instance.achievements[i];
            }
            
            return FindAchievement(key);    
        }

        public static UserAchievement FindAchievement(string key)
        {
            return User.Instance.achievements.Where(t => t.achievement.key == key).FirstOrDefault() ?? new UserAchievement();    
        }
    }
}
