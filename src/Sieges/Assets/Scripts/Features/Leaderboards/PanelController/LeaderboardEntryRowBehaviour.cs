using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// One row of the leaderboard: shows an entry's rank, name, level, power score and win streak. Its
    /// challenge button asks the LeaderboardTabController to load that player's castle (which fills
    /// <see cref="Opponent"/> and <see cref="ThirdPartyName"/>) and offer the challenge.
    /// Rows are reused for the same rank when the leaderboard is refreshed.
    /// </summary>
    public class LeaderboardEntryRowBehaviour : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _rankText;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _levelText;
        [SerializeField] private TextMeshProUGUI _powerScoreText;
        [SerializeField] private TextMeshProUGUI _winStreakText;
        [SerializeField] private Button _challengeButton;

        public int Rank;
        public LeaderboardEntryData Entry;
        public MatchmakingOpponent Opponent;
        public string ThirdPartyName;

        private void Awake()
        {
            if (_challengeButton != null)
            {
                _challengeButton.onClick.AddListener(OnChallengeClicked);
            }
        }

        public void Initialize(int rank, LeaderboardEntryData entry)
        {
            Rank = rank;
            Entry = entry;
            Opponent = null;
            ThirdPartyName = null;

            SetText(_rankText, rank.ToString());
            SetText(_nameText, entry.Name);
            SetText(_levelText, entry.Level.ToString());
            SetText(_powerScoreText, entry.PowerScore.ToString());
            SetText(_winStreakText, entry.Winstreak.ToString());

            if (_challengeButton != null)
            {
                // The player cannot challenge their own castle.
                PlayFabManager playFab = GenericManager<PlayFabManager>.Instance;
                bool isOwnEntry = playFab != null && !string.IsNullOrEmpty(entry.ThirdPartyID) && entry.ThirdPartyID == playFab.PlayFabId;
                _challengeButton.interactable = !isOwnEntry;
            }

            gameObject.SetActive(true);
        }

        public void OnChallengeClicked()
        {
            if (Entry == null)
            {
                return;
            }

            LeaderboardTabController tab = GetComponentInParent<LeaderboardTabController>();
            if (tab != null)
            {
                tab.LoadChallenge(this);
            }
        }

        private static void SetText(TextMeshProUGUI field, string value)
        {
            if (field != null)
            {
                field.text = value;
            }
        }
    }
}
