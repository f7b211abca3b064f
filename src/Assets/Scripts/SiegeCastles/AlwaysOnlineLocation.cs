namespace SiegeCastles
{
    public enum AlwaysOnlineLocation
    {
        Kingdom,
        Store,
        CastleBuilding,
        Battle,
    }
}
