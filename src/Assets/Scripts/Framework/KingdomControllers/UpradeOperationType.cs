namespace SiegeCastles
{
    public enum UpradeOperationType
    {
        None,
        SubTierUpgrade,
        TierUpgrade,
    }
}
