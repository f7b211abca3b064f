namespace SiegeCastles
{
    public enum NextGameState
    {
        StayInCurrentState,
        ToKingdom,
        ToBuilding,
        ToBattle,
        ToAutoBattle,
        ToDebugBattle,
        ToGauntletBattle,
        ToPvEBattle,
        ToStore,
        ToChest,
        ToCredits,
        ToLeaderboard,
        ToChallenge,
        ToTutorial,
    }
}
