namespace SiegeCastles
{
    public enum RedeemResult
    {
        None,
        Success,
        Invalid,
        Duplicate,
    }
}
