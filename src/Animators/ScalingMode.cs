namespace SiegeCastles
{
    public enum ScalingMode
    {
        None,
        MaxMin,
        MinMax,
        PingPong,
    }
}
