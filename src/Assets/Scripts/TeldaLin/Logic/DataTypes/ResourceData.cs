using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    /// <summary>
    /// Asset that pairs a resource type with its display name key and icon.
    /// </summary>
    [CreateAssetMenu]
    public class ResourceData : ScriptableObject
    {
        public LocalizationKey NameKey;
        
        public Sprite Icon;
        public ResourceType Type;
    }
}
