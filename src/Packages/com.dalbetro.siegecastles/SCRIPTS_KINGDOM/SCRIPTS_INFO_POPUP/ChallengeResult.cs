/*
 * Fills in a challenge result panel: each player's tag and castle power in a localized format, and
 * a localized won, drew or lost line chosen from the battle result before the panel is shown.
 */
namespace SiegeCastles
{
    using TMPro;
    using UnityEngine;
    using UnityUtilities;

    public class ChallengeResult : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _player1Tag = null;
        [SerializeField]
        private TextMeshProUGUI _player1Power = null;

        [SerializeField]
        private TextMeshProUGUI _resultText = null;

        [SerializeField]
        private TextMeshProUGUI _player2Tag = null;
        [SerializeField]
        private TextMeshProUGUI _player2Power = null;

        public void SetPlayer1(string tag, int power)
        {
            _player1Tag.text = tag;
            // The localized string is used as a format with the power as its first argument; for
            // example, power 1200 is inserted as "1200".
            _player1Power.text = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengeResultCastlePower), power.ToString());
        }

        public void SetPlayer2(string tag, int power)
        {
            _player2Tag.text = tag;
            _player2Power.text = string.Format(GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengeResultCastlePower), power.ToString());
        }

        public void ShowResult(BattleResultState state)
        {
            // A state other than the three listed keeps the previous result text but still shows
            // the panel.
            switch (state)
            {
                case BattleResultState.Victory:
                    _resultText.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengeResultAgainstWon);
                    break;
                case BattleResultState.Draw:
                    _resultText.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengeResultAgainstDrew);
                    break;
                case BattleResultState.Defeat:
                    _resultText.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.ChallengeResultAgainstLost);
                    break;
            }

            gameObject.SetActive(true);
        }

        public void HideResult()
        {
            // Hiding only deactivates the panel; the texts remain until they are set again.
            gameObject.SetActive(false);
        }
    }
}
