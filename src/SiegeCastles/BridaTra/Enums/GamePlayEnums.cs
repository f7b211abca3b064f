/*
 * Defines item group categories, and each member has an explicit value.
 */
namespace SiegeCastles
{
    public enum ItemGroupType
    {
        None = 0,

        /// <summary>
        /// Values are grouped by hundreds. The 100s are weapons, the 200s rooms, the 300s interiors
        /// and 400 decorations.
        /// </summary>
        WeaponsBallistae = 100,
        WeaponsCannons = 101,
        WeaponsCatapults = 102,
        WeaponsTrebutchets = 103,
        RoomsCrystals = 200,
        RoomsIrons = 201,
        RoomsStones = 202,
        RoomsWoods = 203,
        InteriorsArchers = 300,
        InteriorsFootmen = 301,
        InteriorsPikemen = 302,
        InteriorsArcaneShields = 303,
        InteriorsOffensiveSpells = 304,
        InteriorsPassive = 305,
        InteriorsArcaneElements = 306,
        InteriorsFireElements = 307,
        InteriorsElectricElements = 308,
        Decorations = 400
    }
}
