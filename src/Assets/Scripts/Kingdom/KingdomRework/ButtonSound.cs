/*
 * Fetches the pooled RandomAudioClip for the selected button audio type and calls UnloadClips on
 * it; if the audio manager or the pool object is missing, the call does nothing.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class ButtonSound : MonoBehaviour
    {
        [SerializeField]
        private ButtonAudioType _selectedInteractionSound = ButtonAudioType.Default;

        public void PlayButtonSound()
        {
            if (GenericManager<AudioManager>.Instance != null)
            {
                ComponentWrapper<RandomAudioClip> clip = GenericManager<AudioManager>.Instance.GetButtonAudioPoolObject(_selectedInteractionSound);
                if (clip != null)
                {
                    clip.component.UnloadClips();
                }
            }
        }
    }
}
