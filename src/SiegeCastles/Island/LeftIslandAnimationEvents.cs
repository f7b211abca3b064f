/*
 * Empty component with no members or behaviour of its own.
 */
namespace SiegeCastles
{
    using UnityEngine;

    public class LeftIslandAnimationEvents : MonoBehaviour
    {
    }
}
