namespace SiegeCastles
{
    /// <summary>
    /// Used for saving in separate list in inventory
    /// </summary>
    public enum InventoryItemType
    {
        /// <summary>
        /// Each member has an explicit number, so reordering members does not change its value.
        /// </summary>
        RoomBlockItem = 0,
        InteriorItem = 1,
        WeaponItem = 2,
        DecorationItem = 3,
        SettingsItem = 4,
        FTUE = 5
    }
}
