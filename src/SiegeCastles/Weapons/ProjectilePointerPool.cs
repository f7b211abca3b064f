/*
 * Pool of ProjectilePointer components used by ProjectilePointerManager; it adds no members.
 */
using UnityUtilities;

namespace SiegeCastles
{
    public class ProjectilePointerPool : GenericComponentPool<ProjectilePointer>
    {
    }
}
