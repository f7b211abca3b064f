/*
 * Shows the player's longest win streak as translated text. The text is rebuilt on enable, on each
 * language change, and whenever the streak value changes. Update polls the streak every frame and
 * rebuilds the text only when the value differs from the last one drawn.
 */
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class WinstreakFieldController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _winstreakTextField;

        /// <summary>
        /// Set to -1 so it differs from any streak of zero or more, which makes the first
        /// UpdateView draw.
        /// </summary>
        private int _previousWinStreak = -1;

        private void OnEnable()
        {
            var streak = GenericManager<PlayerManager>.Instance.PlayerData.LongestWinStreak;
            var winStreak = new PlayerProfileWinStreak(streak);
            // This path does not update _previousWinStreak, so the first Update after the first
            // enable draws the same text once more.
            _winstreakTextField.text = GenericManager<TranslationService>.Instance.Get(winStreak);

            GenericManager<TranslationService>.Instance.OnLanguageChanged += OnLanguageChanged;
        }

        private void OnDisable()
        {
            GenericManager<TranslationService>.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// Rebuilds the text in the new language even when the streak is unchanged.
        /// </summary>
        private void OnLanguageChanged()
        {
            var streak = GenericManager<PlayerManager>.Instance.PlayerData.LongestWinStreak;
            var winStreak = new PlayerProfileWinStreak(streak);
            _winstreakTextField.text = GenericManager<TranslationService>.Instance.Get(winStreak);
        }
        
        private void Update()
        {
            UpdateView();
        }

        public void UpdateView()
        {
            var streak = GenericManager<PlayerManager>.Instance.PlayerData.LongestWinStreak;
            
            if (streak != _previousWinStreak)
            {
                var winStreak = new PlayerProfileWinStreak(streak);
                _winstreakTextField.text = GenericManager<TranslationService>.Instance.Get(winStreak);
                _previousWinStreak = streak;
            }
        }
    }
}
