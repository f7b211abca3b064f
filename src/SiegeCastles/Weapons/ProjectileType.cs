namespace SiegeCastles
{
    public enum ProjectileType
    {
        ArrowLike,
        BoulderLike,
    }
}
