/*
 * Abstract base giving weapon animation event handlers a tower weapon, weapon data and launch
 * force.
 */
using UnityEngine;

namespace SiegeCastles
{
    public abstract class WeaponAnimationEventHandlerBase : MonoBehaviour
    {
        [SerializeField] protected TowerWeaponBase _towerWeaponBase;

        public WeaponItemData WeaponItemData;
        [HideInInspector]
        public float LaunchForce;
    }
}
