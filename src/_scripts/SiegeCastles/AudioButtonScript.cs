/*
 * Toggles game audio mute from a UI button. SetMute first informs the AudioManager. It then blends
 * both the sound-effect and music mixers to their "Muted" or "Normal" snapshot over 0.2 seconds.
 * Finally it swaps the button sprite: index 1 when muted, index 0 when not. ToggleMute reads the
 * current sound-effect mute flag and calls SetMute with its inverse.
 */
using UnityEngine;
using UnityUtilities;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class AudioButtonScript : MonoBehaviour
    {
        [SerializeField] private SpriteList _buttonSprites;

        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
        }

        public void SetMute(bool muted)
        {
            GenericManager<AudioManager>.Instance.Mute(muted);
            if (muted)
            {
                // The arrays hold one element each because TransitionToSnapshots takes parallel
                // arrays of snapshots and weights; a weight of 1 moves the mixer fully into that
                // snapshot.
                AudioMixerSnapshot[] snapShots =
                {
                    GenericManager<AudioManager>.Instance.SoundEffectAudioMixer.FindSnapshot("Muted")
                };
                
                AudioMixerSnapshot[] snapShots2 = 
                {
                    GenericManager<AudioManager>.Instance.MusicAudioMixer.FindSnapshot("Muted")
                };
                
                GenericManager<AudioManager>.Instance.SoundEffectAudioMixer
                                 .TransitionToSnapshots(snapShots, new[] {1f}, .2f);
                
                GenericManager<AudioManager>.Instance.MusicAudioMixer
                                 .TransitionToSnapshots(snapShots2, new[] {1f}, .2f);
                
                image.sprite = _buttonSprites.GetByIndex(1);
            }
            else
            {
                AudioMixerSnapshot[] snapShots =
                {
                    GenericManager<AudioManager>.Instance.SoundEffectAudioMixer.FindSnapshot("Normal")
                };
                
                AudioMixerSnapshot[] snapShots2 =
                {
                    GenericManager<AudioManager>.Instance.MusicAudioMixer.FindSnapshot("Normal")
                };
                
                GenericManager<AudioManager>.Instance.SoundEffectAudioMixer
                                 .TransitionToSnapshots(snapShots, new[] {1f}, .2f);

                GenericManager<AudioManager>.Instance.MusicAudioMixer
                                 .TransitionToSnapshots(snapShots2, new[] {1f}, .2f);
                
                image.sprite = _buttonSprites.GetByIndex(0);
            }
        }

        public void ToggleMute()
        {
            // Only the sound-effects flag decides the direction; SetMute then applies the result
            // to both mixers.
            SetMute(!GenericManager<AudioManager>.Instance.SoundEffectsMuted);
        }
    }
}
