namespace SiegeCastles
{
    // The value is the index into QuestDataStore.QuestDetailProgressIcons.
    public enum QuestProgressDisplayIcon
    {
        Treasure = 0,
    }
}
