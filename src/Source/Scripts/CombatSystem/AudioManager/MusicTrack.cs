namespace SiegeCastles
{
    public enum MusicTrack
    {
        Empty = 0,
        KingdomMusicGrass,
        KingdomMusicWinter,
        BattleMusicGrass,
        BattleMusicWinter,
        BuildingMusicGrass,
        BuildingMusicWinter,
        StoreMusicGrass,
        ChestMusicGrass,
        ChestMusicWinter,
    }
}
