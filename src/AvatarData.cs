/*
 * Inspector-authored data for one avatar: its purchase product, avatar type, UI and background
 * sprites, character prefab and localized name key.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class AvatarData : ScriptableObject
    {
        public IAPProduct IAPProduct;
        public AvatarType AvatarType;
        public Sprite AvatarImageUI;
        public Sprite AvatarImageBG;
        public GameObject CharacterPrefab;
        public LocalizationKey AvatarNameLocalizationKey;
    }
}
