namespace SiegeCastles
{
    // The value is the index into a weapon's int[5] Upgrades (saved); index 0 is unused.
    public enum ArcheType
    {
        None = 0,
        Beast = 1,
        Talon = 2,
        Fervor = 3,
        Impervius = 4,
    }
}
