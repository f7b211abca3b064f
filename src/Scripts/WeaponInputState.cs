namespace SiegeCastles
{
    public enum WeaponInputState
    {
        Idle,
        Ready,
        Charging,
        Launch,
    }
}
