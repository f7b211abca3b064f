namespace SiegeCastles
{
    // Sprite indices in the TMP sprite asset (<sprite=N>).
    public enum SpriteAssetType
    {
        Treasure = 9,
        Gold = 30,
        Gems = 31,
        EXPMedal = 32,
        Spirit = 36,
        Scrap = 47,
    }
}
