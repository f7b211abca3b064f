/*
 * Abstract base for element items that adds particle, outline, arrow and scale settings to
 * interior item data, with each subclass supplying its ElementalModifier.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class ElementItemData : InteriorItemData
    {
        [Header("ElementItemData")]
        public ParticleType EffectActivationParticle;
        public ParticleType BounceParticle;
        public float ElementalSpriteOutlineThickness;
        public Color ElementalSpriteOutlineColor;
        public Color InteriorArrowColor;
        public float ParticleVisualScale;
        
        public abstract ElementalModifier ElementalModifier { get; }
    }
}
