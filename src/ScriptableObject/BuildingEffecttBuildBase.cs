/*
 * Abstract base for building effect assets, each tagged with an effect type.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class BuildingEffectBase : ScriptableObject
    {
        public BuildingEffectType EffectType;
    }
}
