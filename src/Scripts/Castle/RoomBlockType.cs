namespace SiegeCastles
{
    // RoomData.RoomBlockType; a new RoomData holds 0 (no block). Saved castles hold the value.
    public enum RoomBlockType
    {
        Empty = 0,
        RoomBlock = 1,
        TowerTop = 2,

        // Other names for the same value.
        Normal = RoomBlock,
        Regular = RoomBlock,
        Interior = RoomBlock,
        Wall = RoomBlock,
    }
}
