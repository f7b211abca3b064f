namespace SiegeCastles
{
    public enum MusicType
    {
        None = 0,
        KingdomMusic,
        BattleMusic,
        BuildingMusic,
        StoreMusic,
        ChestMusic,
    }
}
