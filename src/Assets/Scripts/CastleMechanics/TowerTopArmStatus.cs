namespace SiegeCastles
{
    // RoomData.ArmStatus; a new RoomData holds 0, so "no weapon" is 0. Saved castles hold the value.
    // InventoryData lists Launcher, Hook, Cannon and MachineGun for the four weapons' descriptions.
    public enum TowerTopArmStatus
    {
        NotArmed = 0,
        Catapult = 1,
        Ballista = 2,
        Cannon = 3,
        Trebutchet = 4,

        // Other names for the same values.
        None = NotArmed,
        Launcher = Catapult,
        MachineGun = Ballista,
        Hook = Trebutchet,
    }
}
