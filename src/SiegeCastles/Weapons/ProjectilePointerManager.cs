/*
 * Gives out pooled pointers for projectiles. Each projectile gets at most one active pointer,
 * which is hidden again when asked. Awake stores the latest instance in the static Instance.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class ProjectilePointerManager : MonoBehaviour
    {
        public static ProjectilePointerManager Instance;
        [SerializeField] ProjectilePointerPool _Pool;

        public RectTransform _Canvas;

        private void Awake()
        {
            Instance = this;
        }

        public void InsertPointer(GameObject projectile)
        {
            // Pointers are looked up by the projectile they follow, so inserting the same
            // projectile twice adds no second pointer.
            if (_Pool.Pool.Find(o => o.component._Projectile == projectile) == null)
            {
                _Pool.GetPooledObject().component.Initialize(projectile);
            }
        }

        public void RemovePointer(GameObject projectile)
        {
            var pooledObject = _Pool.Pool.Find(o => o.component._Projectile == projectile);
            if (pooledObject != null)
            {
                // Deactivating the pointer hides it, and its projectile reference is left in
                // place.
                pooledObject.gameObject.SetActive(false);
            }
        }
    }
}
