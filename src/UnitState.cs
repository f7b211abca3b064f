namespace SiegeCastles
{
    // Trooper writes the int to the Animator "State" parameter.
    public enum UnitState
    {
        Idle = 0,
        Moving = 1,
        Fighting = 2,
        Dead = 3,
        SiegeFight = 4,
        SiegeShoot = 5,
        Shooting = 6,
        Wait = 7,
    }
}
