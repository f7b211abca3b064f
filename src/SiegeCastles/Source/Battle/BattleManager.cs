/*
 * Battle flow, combat type, result and opponent enumerations.
 */
namespace SiegeCastles
{
    public enum BattleState
    {
        Countdown,
        CountdownExit,
        OnBattle,
        BeginBattleOver,
        BattleOver,
        BattleOverExit,
        BattleEnd
    }

    public enum BattleCombatType
    {
        Manual,
        Auto,
        Tutorial,
        Debug,
        Gauntlet,
    }

    public enum BattleResultState
    {
        /// <summary>
        /// NotDefined is 0, the default. Lose aliases Defeat (2) and Win aliases Victory (1).
        /// </summary>
        NotDefined,
        Victory,
        Defeat,
        Draw,
        Wait,

        Lose = Defeat,
        Win = Victory,
    }

    public enum BattleOpponentType
    {
        Bot,
        PvP,

        /// <summary>
        /// AI aliases Bot, so both are 0.
        /// </summary>
        AI = Bot,
    }
}
