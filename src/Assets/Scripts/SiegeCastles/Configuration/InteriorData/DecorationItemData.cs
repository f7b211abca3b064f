/*
 * Item data for a decoration: its Decoration kind, icon, merge product and prefab.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/DecorationItemData")]
    public class DecorationItemData : BaseItemData
    {
        public Decoration Decoration;
        public Sprite Icon;
        public DecorationInventoryItem MergeProduct;

        public GameObject DecorationPrefab;
    }
}
