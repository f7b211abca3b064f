using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    /// <summary>
    /// Holds an editable list of GameObjects as an asset, with no lookup logic.
    /// </summary>
    [CreateAssetMenu]
    public class RawPrefabList : ScriptableObject
    {
        public List<GameObject> GameObjects = new List<GameObject>();
    }
}
