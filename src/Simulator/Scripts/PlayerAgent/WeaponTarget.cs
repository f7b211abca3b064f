namespace SiegeCastles
{
    public enum WeaponTarget
    {
        Interception,
        King,
        Troops,
        Weapons,
    }
}
