/*
 * Per-element look of a weapon's projectile: base sprite, trail particle and whether the normal
 * trail still shows.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class WeaponElementalConfig : ScriptableObject
    {
        public ElementType ElementType;
        public Sprite ProjectileBaseSprite;
        public ParticleType TrailParticle;
        public bool ShowNormalTrail;
    }
}
