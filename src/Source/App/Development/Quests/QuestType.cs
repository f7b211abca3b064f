namespace SiegeCastles
{
    public enum QuestType
    {
        Undefined = 0,
        Repeatable = 1,
    }
}
