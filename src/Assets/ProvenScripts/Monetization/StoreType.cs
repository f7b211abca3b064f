namespace SiegeCastles
{
    public enum StoreType
    {
        Google = 0,
    }
}
