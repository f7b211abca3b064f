/*
 * Groups sprite lists for each room interior type; the header notes that a weapon's sprite index
 * equals its tier. GetByType returns the list that matches a RoomInterior value.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class InteriorSpriteSet : ScriptableObject
    {
        [Header("Weapon Sprite Set. Weapon's sprite index = Tier")]
        public SpriteList ArcaneShieldSprites;

        public SpriteList BlackHoleSprites;

        public SpriteList FootmenSprites;

        public SpriteList PikemenSprites;

        public SpriteList ArchersSprites;

        public SpriteList NoClipSprites;

        public SpriteList StarCallerSprites;

        // Elemental interiors
        public SpriteList ArcaneElementSprites;

        public SpriteList FireElementSprites;

        public SpriteList ElectricElementSprites;

        public SpriteList GetByType(RoomInterior type)
        {
            // Ten cases map to the ten fields. Each RoomInterior value needs its own field and
            // case here, or callers get null.
            switch (type)
            {
                case RoomInterior.ArcaneShield:
                    return ArcaneShieldSprites;
                case RoomInterior.BlackHole:
                    return BlackHoleSprites;
                case RoomInterior.Footmen:
                    return FootmenSprites;
                case RoomInterior.NoClip:
                    return NoClipSprites;
                case RoomInterior.StarCaller:
                    return StarCallerSprites;
                case RoomInterior.Pikemen:
                    return PikemenSprites;
                case RoomInterior.ArcaneElement:
                    return ArcaneElementSprites;
                case RoomInterior.FireElement:
                    return FireElementSprites;
                case RoomInterior.ElectricElement:
                    return ElectricElementSprites;
                case RoomInterior.Archers:
                    return ArchersSprites;
                // Any RoomInterior value without a case falls through to null.
                default:
                    return null;
            }
        }
    }
}
