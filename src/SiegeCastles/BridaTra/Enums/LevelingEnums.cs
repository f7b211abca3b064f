/*
 * Defines the level-up reward kinds, with None as value 0.
 */
namespace SiegeCastles
{
    public enum LevelUpRewardType
    {
        None = 0,
        Chest = 1,
        Gems = 2,
        Gold = 3,
        Power = 4,
    };
}
