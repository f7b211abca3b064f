namespace SiegeCastles
{
    public enum PlayFabEnv
    {
        Development = 0,
        Staging = 1,
        Production = 2,
    }
}
