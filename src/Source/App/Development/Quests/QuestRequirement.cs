namespace SiegeCastles
{
    public enum QuestRequirement
    {
        Undefined = 0,
        Level = 1,
        Fragments = 2,
    }
}
