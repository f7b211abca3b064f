namespace SiegeCastles
{
    public enum UIAction
    {
        Toggle,
        Open,
        Close,
    }
}
