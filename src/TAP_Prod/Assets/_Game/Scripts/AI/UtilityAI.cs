namespace Utility.AI
{
    /// <summary>
    /// Holds the Utility.AI namespace that BattleManager imports; the AI helpers live in SiegeCastles.AIUtility.
    /// </summary>
    public static class UtilityAI
    {
    }
}

namespace Utility.AI.Beta
{
    /// <summary>
    /// Holds the Utility.AI.Beta namespace that the Beta AI modules import; the modules themselves live in SiegeCastles.
    /// </summary>
    public static class UtilityAIBeta
    {
    }
}
