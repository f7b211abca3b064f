namespace SiegeCastles
{
    public enum ResourceType
    {
        SpiritPoints,
        ChestPoints,
        Experience,
        Gold,
        Gems,
        Scrap,
        Time,
        Workers,
    }
}
