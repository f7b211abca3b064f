/*
 * Asset holding one sprite list per tower arm weapon type, each indexed by tier as its header
 * states. GetByType maps a TowerTopArmStatus value to the matching list.
 */
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class WeaponSpriteSet : ScriptableObject
    {
        [Header("Weapon Sprite Set. Weapon's sprite index = Tier")]
        public SpriteList CatapultSprites;
        public SpriteList BallistaSprites;
        public SpriteList CannonSprites;
        public SpriteList TrebuchetSprites;
        
        public SpriteList GetByType(TowerTopArmStatus type)
        {
            switch (type)
            {
                case TowerTopArmStatus.Catapult:
                    return CatapultSprites;
                case TowerTopArmStatus.Ballista:
                    return BallistaSprites;
                case TowerTopArmStatus.Cannon:
                    return CannonSprites;
                case TowerTopArmStatus.Trebutchet:
                    return TrebuchetSprites;
            }
            // Any TowerTopArmStatus value not handled above gets null, so callers must allow for a
            // missing list.
            return null;
        }
    }  
}
