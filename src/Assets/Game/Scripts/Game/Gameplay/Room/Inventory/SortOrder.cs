namespace SiegeCastles
{
    // Stored as int in PlayerPrefs (default 1).
    public enum SortOrder
    {
        None = 0,
        Ascend = 1,
        Descend = 2,
    }
}
