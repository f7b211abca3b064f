namespace SiegeCastles
{
    // Ordered: BetaWeaponModule casts to int and fires at the highest first; the value is also the settings toggle index.
    public enum WeaponTargetPriority
    {
        Ignore = 0,
        Low = 1,
        Normal = 2,
        High = 3,
    }
}
