namespace SiegeCastles
{
    public enum RewardUnlockType
    {
        Ad,
        HC,
        HC_OR_VIDEO,
    }
}
