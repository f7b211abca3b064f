namespace SiegeCastles
{
    public enum LootTableSamplingStrategy
    {
        WithReplacement = 0,
        WithoutReplacement = 1,
        Unique = 2,
    }
}
