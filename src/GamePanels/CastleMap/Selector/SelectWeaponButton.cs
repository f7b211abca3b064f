/*
 * An empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class SelectWeaponButton : MonoBehaviour
    {
    }
}
