using UnityEngine;

namespace UnityUtilities
{
    /// <summary>
    /// A pooled component together with its game object (the pool hands these out).
    /// </summary>
    public class ComponentWrapper<T> where T : Component
    {
        public T component;
        public GameObject gameObject;

        public ComponentWrapper(T component)
        {
            this.component = component;
            gameObject = component.gameObject;
        }
    }
}
