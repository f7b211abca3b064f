using System.Collections.Generic;
using UnityEngine;

namespace UnityUtilities
{
    /// <summary>
    /// A pool of copies of one prefab component, kept as children of the pool's object.
    /// An object is free while its game object is inactive; <see cref="GetPooledObject"/> activates a free
    /// one (or instantiates a new copy) and users return it by deactivating it.
    /// </summary>
    public class GenericComponentPool<T> : MonoBehaviour where T : Component
    {
        [SerializeField] private T _prefab;
        [SerializeField] private int _initialSize;

        public List<ComponentWrapper<T>> Pool = new List<ComponentWrapper<T>>();

        private bool _initialized;

        protected virtual void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (_initialized)
            {
                return;
            }

            _initialized = true;

            // Copies already placed under the pool belong to it.
            foreach (T existing in GetComponentsInChildren<T>(true))
            {
                if (existing.gameObject == gameObject || existing == _prefab)
                {
                    continue;
                }

                existing.gameObject.SetActive(false);
                Pool.Add(new ComponentWrapper<T>(existing));
            }

            while (_prefab != null && Pool.Count < _initialSize)
            {
                CreatePooledObject();
            }
        }

        private ComponentWrapper<T> CreatePooledObject()
        {
            T instance = Instantiate(_prefab, transform);
            instance.gameObject.SetActive(false);
            var wrapper = new ComponentWrapper<T>(instance);
            Pool.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// Activates and returns a free pooled object, creating one when all are in use.
        /// Returns null when the pool has no prefab to create more from.
        /// </summary>
        public ComponentWrapper<T> GetPooledObject()
        {
            Initialize();

            // Objects destroyed elsewhere (e.g. with a scene) leave the pool.
            Pool.RemoveAll(wrapper => wrapper == null || wrapper.component == null || wrapper.gameObject == null);

            ComponentWrapper<T> free = Pool.Find(wrapper => !wrapper.gameObject.activeSelf);

            if (free == null)
            {
                if (_prefab == null)
                {
                    Debug.LogWarning($"{name}: pool is empty and has no prefab");
                    return null;
                }

                free = CreatePooledObject();
            }

            if (free.gameObject.transform.parent != transform)
            {
                free.gameObject.transform.SetParent(transform, false);
            }

            free.gameObject.SetActive(true);
            return free;
        }

        /// <summary>Destroys every pooled object; new ones are created on demand.</summary>
        public void Clear()
        {
            foreach (ComponentWrapper<T> wrapper in Pool)
            {
                if (wrapper != null && wrapper.gameObject != null)
                {
                    Destroy(wrapper.gameObject);
                }
            }

            Pool.Clear();
        }
    }
}
