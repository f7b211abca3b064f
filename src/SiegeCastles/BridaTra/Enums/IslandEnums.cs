/*
 * Defines island themes and entry types, and both enums start at -1.
 */
namespace SiegeCastles
{
    public enum IslandTheme
    {
        None = -1,
        Grass = 0,
        Winter = 1,
        Autumn = 2
    }

    public enum IslandEntryType
    {
        Stationary = -1,
        Sailing = 0,
        SailingOffscreen = 1
    }
}
