namespace SiegeCastles
{
    public enum QuestMode
    {
        Undefined = 0,
        MultistageBattle = 1,
    }
}
