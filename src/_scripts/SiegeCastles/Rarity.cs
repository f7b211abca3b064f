namespace SiegeCastles
{
    // No code uses the names; the int value is the index into ItemDataStore.GlowSprites.
    public enum Rarity
    {
        Common = 0,
        Uncommon = 1,
        Rare = 2,
        Epic = 3,
        Legendary = 4,
    }
}
