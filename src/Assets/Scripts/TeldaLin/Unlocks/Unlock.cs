namespace SiegeCastles
{
    public enum Unlock
    {
        None = 0,
        NotAvailable = 1,
        Forge = 2,
    }
}
