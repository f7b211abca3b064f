namespace SiegeCastles
{
    // Stored as int in PlayerPrefs (default 1).
    public enum SortType
    {
        None = 0,
        Type = 1,
        Power = 2,
    }
}
