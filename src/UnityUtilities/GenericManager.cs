using UnityEngine;

namespace UnityUtilities
{
    /// <summary>
    /// Base of the game's singleton managers. The first instance that initializes itself is kept
    /// (and survives scene loads); any later instance destroys its own game object.
    /// <see cref="Instance"/> stays null until an instance has initialized itself (usually in Awake).
    /// </summary>
    public abstract class GenericManager<T> : MonoBehaviour
    {
        public static T Instance { get; set; }

        /// <summary>Registers this object as the singleton instance.</summary>
        protected bool InitializeSingleton()
        {
            return InitializeSingleton((T)(object)this);
        }

        /// <summary>
        /// Registers <paramref name="parent"/> as the singleton instance and keeps it across scene loads.
        /// Returns false (and destroys this game object) when another live instance already exists.
        /// </summary>
        protected virtual bool InitializeSingleton(T parent)
        {
            if (!Register(parent))
            {
                return false;
            }

            DontDestroyOnLoad(gameObject);
            return true;
        }

        /// <summary>
        /// Registers <paramref name="original"/> as the singleton instance of the current scene: a later
        /// duplicate is destroyed, but the instance is not kept across scene loads unless asked for.
        /// </summary>
        protected bool InitializeSingleton(T original, bool keepAcrossScenes = false)
        {
            if (keepAcrossScenes)
            {
                return InitializeSingleton(original);
            }

            return Register(original);
        }

        private bool Register(T candidate)
        {
            Object current = Instance as Object;

            if (current != null && !ReferenceEquals(current, candidate as Object))
            {
                Destroy(gameObject);
                return false;
            }

            Instance = candidate;
            return true;
        }
    }
}
