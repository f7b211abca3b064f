using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// A character in the throne room that displays an avatar representation for the current avatar selected
    /// </summary>
    public class Ruler : MonoBehaviour
    {
        [SerializeField]
        private GameObject _currentRulerObject;
        /// <summary>
        /// The last avatar shown, so Update rebuilds the character only when it changes.
        /// </summary>
        private AvatarType _previousAvatar;
        private AvatarType CurrentAvatar
        {
            get => Throne.Castle.ActiveAvatar;
        }

        [SerializeField]
        private ThroneRoom Throne;

        // Start is called before the first frame update
        void Start()
        {
            UpdateAvatarCharacter();
        }

        // Update is called once per frame
        void Update()
        {
            if (_previousAvatar != CurrentAvatar)
            {
                UpdateAvatarCharacter();
            }
        }

        /// <summary>
        /// The sprite lookup is initialized before AvatarDataByType reads it. Destroy takes effect
        /// at the end of the frame, so the old and new characters briefly coexist under this
        /// transform.
        /// </summary>
        private void UpdateAvatarCharacter()
        {
            Destroy(_currentRulerObject);
            KingdomDataStore.Reference.InitializeAvatarSpriteLookup();
            _currentRulerObject = Instantiate(KingdomDataStore.AvatarDataByType(CurrentAvatar).CharacterPrefab, transform);
            _previousAvatar = CurrentAvatar;
        }
    }
}
