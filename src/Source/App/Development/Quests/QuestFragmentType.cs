namespace SiegeCastles
{
    public enum QuestFragmentType
    {
        Undefined = 0,
        StarCallerUnlock = 1,
    }
}
