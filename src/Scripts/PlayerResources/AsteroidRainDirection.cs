namespace SiegeCastles
{
    public enum AsteroidRainDirection
    {
        Front,
        Above,
        Behind,
    }
}
