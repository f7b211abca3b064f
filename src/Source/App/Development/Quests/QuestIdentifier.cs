namespace SiegeCastles
{
    // QuestSummaryPanel orders the quests by the int value.
    public enum QuestIdentifier
    {
        Undefined = 0,
        StarCallerUnlock = 1,
    }
}
