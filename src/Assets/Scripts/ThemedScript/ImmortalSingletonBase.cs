using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Detaches to the scene root before the base singleton setup runs.
    /// </summary>
    public abstract class ImmortalSingletonBase<T> : UnityUtilities.GenericManager<T>
    {
        protected override bool InitializeSingleton(T parent)
        {
            base.transform.SetParent(null); // will make this object survive scene changes
            return base.InitializeSingleton(parent);
        }
    }
}
