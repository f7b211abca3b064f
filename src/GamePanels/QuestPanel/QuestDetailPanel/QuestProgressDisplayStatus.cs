namespace SiegeCastles
{
    public enum QuestProgressDisplayStatus
    {
        Active,
        Completed,
        Upcoming,
    }
}
