/*
 * Holds the table of dialogue avatar data and drives the left and right DialogueAvatar slots.
 * DialogueManager calls its appear, hide and darken methods for each line, and DialogueAvatar.Show
 * looks up portraits here through Instance.
 */
using System.Linq;
using UnityEngine;

namespace SiegeCastles {
    public class AvatarController : ImmortalSingletonBase<AvatarController> {
        [SerializeField] DialogueAvatarData[] _dialogueAvatars;
        [SerializeField] DialogueAvatar _leftAvatar, _rightAvatar;

        private void Awake()
        {
            InitializeSingleton(this);
        }

        public DialogueAvatarData GetDialogueAvatarDataOrDefault(Avatar type)
        {
            // Returns the first entry whose AvatarType matches, so duplicate entries after it are
            // ignored. A missing type logs a warning and yields null, which callers check.
            var dialogueAvatarData = _dialogueAvatars.FirstOrDefault(item => item.AvatarType == type);
            if (dialogueAvatarData == null)
            {
                Debug.LogWarning($"Could not find dialogue avatar data for type {type}");

            }

            return dialogueAvatarData;
        }

        public void AvatarAppearLeft(Avatar type)
        {
            _leftAvatar.Show(type);
        }

        public void AvatarAppearRight(Avatar type)
        {
            _rightAvatar.Show(type);
        }

        public void AvatarHideLeft()
        {
            _leftAvatar.Hide();
        }

        public void AvatarHideRight()
        {
            _rightAvatar.Hide();
        }

        public void AvatarDarkLeft()
        {
            _leftAvatar.Dark();
        }
        public void AvatarDarkRight()
        {
            _rightAvatar.Dark();
        }
    }
}
