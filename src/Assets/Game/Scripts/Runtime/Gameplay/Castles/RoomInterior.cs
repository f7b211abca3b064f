namespace SiegeCastles
{
    // RoomData.RoomInterior; a new RoomData holds 0 (no interior). Saved castles and inventory ids ((int)Interior * 100 + tier) hold the value.
    public enum RoomInterior
    {
        Empty = 0,
        KingsRoom = 1,
        Footmen = 2,
        Pikemen = 3,
        Archers = 4,
        ArcaneShield = 5,
        BlackHole = 6,
        NoClip = 7,
        StarCaller = 8,
        ArcaneElement = 9,
        FireElement = 10,
        ElectricElement = 11,

        // Other name for the same value.
        None = Empty,
    }
}
