namespace SiegeCastles
{
    public enum Position
    {
        Left,
        Middle,
        Right,
    }
}
