/*
 * Asset that pairs an avatar type with its dialogue portrait and name key.
 */
using UnityEngine;

namespace SiegeCastles {
    [CreateAssetMenu]
    public class DialogueAvatarData : ScriptableObject {

        public Avatar AvatarType;
        public Sprite Image;
        public LocalizationKey NameLocalizationKey;
    }
}
