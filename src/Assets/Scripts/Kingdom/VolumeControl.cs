/*
 * Binds two sliders to the music and sound-effect volumes. On start the sliders take the volumes
 * saved in player data, and the change handlers pass each slider's value to the audio manager.
 * When a drag ends, both values are written back to player data. Every frame, a slider at or near
 * zero counts as muted: this shows its mute button and strikes through its label.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityUtilities;
using TMPro;

namespace SiegeCastles
{
    public class VolumeControl : MonoBehaviour
    {
        [SerializeField] private AudioMixer _musicMixer;
        [SerializeField] private AudioMixer _SFXMixer; 
        [SerializeField] private Slider _musicSlider;
        [SerializeField] private Slider _SFXSlider;
        [SerializeField] private GameObject[] _muteButtons;
        [SerializeField] private TMP_Text[] _texts;

        private void Start()
        {
            // Initial values based on Player Data
            _musicSlider.value = GenericManager<PlayerManager>.Instance.PlayerData.MusicVolume;
            _SFXSlider.value = GenericManager<PlayerManager>.Instance.PlayerData.SFXVolume;
        }

        public void SetMusicLevel()
        {
            GenericManager<AudioManager>.Instance.SetMusicVolume(_musicSlider.value);
        }

        public void SetSFXLevel()
        {
            GenericManager<AudioManager>.Instance.SetSFXVolume(_SFXSlider.value);
        }

        /// <summary>
        /// Called when a slider has released after click on it and save the values on Player Data 
        /// </summary>
        public void OnSliderDragEnd()
        {
            // Both values are saved no matter which slider was released, so one handler can serve
            // both sliders.
            GenericManager<PlayerManager>.Instance.PlayerData.SFXVolume = _SFXSlider.value;
            GenericManager<PlayerManager>.Instance.PlayerData.MusicVolume = _musicSlider.value;
        }

        private void Update()
        {
            // The 0.001 threshold lets a slider dragged almost to zero count as muted. Index 0 of
            // _muteButtons and _texts belongs to music and index 1 to sound effects, so both
            // arrays need at least two entries.
            bool isMusicMute = _musicSlider.value <= 0.001f;
            _muteButtons[0].SetActive(isMusicMute);
            _texts[0].fontStyle = isMusicMute ? FontStyles.Strikethrough : FontStyles.Normal;

            bool isSoundMute = _SFXSlider.value <= 0.001f;
            _muteButtons[1].SetActive(isSoundMute);
            _texts[1].fontStyle = isSoundMute ? FontStyles.Strikethrough : FontStyles.Normal;
        }
    }
}
