/*
 * Declares a pool of PoolableParticleSystem components that adds nothing to GenericComponentPool.
 */
namespace SiegeCastles
{
    using UnityUtilities;

    public class ParticlePool : GenericComponentPool<PoolableParticleSystem>
    {
    }
}
