namespace SiegeCastles
{
    public enum ResultType
    {
        Speed,
        Mass,
        Damage,
        Cooldown,
        HP,
    }
}
