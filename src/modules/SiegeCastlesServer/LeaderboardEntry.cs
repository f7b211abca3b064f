/*
 * Plain data record for one leaderboard row: player ids and name, avatar and theme, castle
 * reference, power score, win streak and week.
 */
namespace SiegeCastles
{
    public class LeaderboardEntry
    {
        public int PlayerID;
        public int ThemeId;
        public int AvatarId;
        public string ThirdPartyID;
        public int UserType;
        public string Name;
        public int Level;
        public int CastleID;
        public string CastleHash;
        public int PowerScore;
        public int Winstreak;
        public int Week;
    }
}
