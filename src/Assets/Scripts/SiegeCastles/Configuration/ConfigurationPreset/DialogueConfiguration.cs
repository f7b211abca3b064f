/*
 * Describes one dialogue as an asset: a dialogue type plus an ordered array of lines. Each line
 * names the speaking avatar, where the character and the speech are placed, whether to hide the
 * other avatar, the localized text key, an optional object to activate and an event id.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(fileName = "Dialogue", menuName = "Dialogue", order = 1)]
    public class DialogueConfiguration : ScriptableObject
    {
        public DialogueType DialogueType;
        [Header("Character Settings And Lines")]
        public DialogueLine[] DialogueLines;

        /// <summary>
        /// Serializable so the lines can be edited inline in the inspector as part of the asset.
        /// </summary>
        [System.Serializable]
        public class DialogueLine
        {
            [Header("Select the character")]
            public Avatar CharacterAvatar;
            [Header("Select the character position")]
            public Position CharacterPosition;
            [Header("Select the dialogue position")]
            public Position DialoguePosition;
            [Header("Hide the other avatar")]
            public bool HideOther;

            [Header("Character's line")]
            public LocalizationKey LineKey;
            [Header("Instantiates this object on this line")]
            public GameObject ActivateThis;

            public string EventId;
        }
    }
}
