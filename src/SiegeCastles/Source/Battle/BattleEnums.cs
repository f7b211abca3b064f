/*
 * Battle-wide enumerations for castle sides, defence, stat effects, elements and grounding.
 */
namespace SiegeCastles
{
    public enum BlackHoleRingType
    {
        OuterRing = 1,
        InnerRing = 2,
    }

    public enum CastleDirection
    {
        LeftToRight,
        RightToLeft,

        /// <summary>
        /// Aliases: Right equals LeftToRight (0) and Left equals RightToLeft (1).
        /// </summary>
        Right = LeftToRight,
        Left = RightToLeft,
    }

    public enum CastleID
    {
        CastleA,
        CastleB,
    }

    public enum CastleOwner
    {
        /// <summary>
        /// Same order as CastleID, so CastleA is 0 and CastleB is 1 in both types.
        /// </summary>
        CastleA,
        CastleB,
    }

    public enum DefenceMethod
    {
        DefenceFire = 0,
        InfantryDefence = 1,
        ShieldBlock = 2,
        BlockShot = 4,
        /// <summary>
        /// None is 5 rather than 0, so an unassigned DefenceMethod reads as DefenceFire.
        /// </summary>
        None = 5,
    }

    public enum EffectType
    {
        /// <summary>
        /// Grouped by hundreds: troop effects 0 to 3, weapon effects 100 to 102, spell effects 200.
        /// </summary>
        TroopHealth = 0,
        TroopAttackPower = 1,
        TroopMovementSpeed = 2,
        TroopSiegePower = 3,

        WeaponCooldown = 100,
        WeaponImpactDamage = 101,
        WeaponHealth = 102,

        SpellCooldown = 200,
    }

    public enum ElementTriggerBehaviour
    {
        None,
        Bounce,
        Activation,
    }

    public enum ElementType
    {
        None,
        Physical,
        Arcane,
        Fire,
        Electric,
    }

    public enum GroundedStatus
    {
        Grounded,
        Hanging,
        OnTopOfRoom,
    }
}
