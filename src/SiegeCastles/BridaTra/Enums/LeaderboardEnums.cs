/*
 * Defines the leaderboard tabs, and the implicit members follow 0 as 1 and 2.
 */
namespace SiegeCastles
{
    public enum LeaderboaradTabs
    {
        BestWinstreak = 0,
        MostAFKWins,
        TopChallenges
    }
}
