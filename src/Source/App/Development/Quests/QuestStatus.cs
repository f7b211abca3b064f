namespace SiegeCastles
{
    public enum QuestStatus
    {
        Undefined = 0,
        NotStarted = 1,
        Started = 2,
        Completed = 3,
    }
}
