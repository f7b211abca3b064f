/*
 * Asset holding one resource's localized name key, type and icon, the same data ResourceData holds
 * under other field names.
 */
using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    /// <summary>
    /// Stores information about a resource type
    /// </summary>
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/ResourceSettings")]
    public class ResourceSettings : ScriptableObject
    {
#pragma warning disable 1591
        public LocalizationKey ResourceName;
        public ResourceType ResourceType;
        public Sprite ResourceIcon;
#pragma warning restore 1591
    }
}
