/*
 * Drives one leaderboard tab. Initialize hides the old rows, shows the loading spinner for up to
 * 10 seconds and fetches leaderboard data for the player's power score. A successful response
 * fills rows, reused by rank, and sets the title. Clicking a row goes through LoadChallenge:
 * account info, then the opponent, then ShowChallenge caches the opponent and opens the challenge
 * popup. The shared _isLoading flag lets the fetch callbacks end the StartLoading coroutine early,
 * and it blocks Initialize while set.
 */
using PlayFab;
using PlayFab.ClientModels;
using SiegeCastles.Services.RemoteSettings;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    /// <summary>
    /// StartLoading turns this raycaster off to block clicks on the tab while data loads.
    /// </summary>
    [RequireComponent(typeof(GraphicRaycaster))]
    public class LeaderboardTabController : MonoBehaviour
    {
        [SerializeField] private Canvas _tabCanvas;
        [SerializeField] private GameObject _contentPanel;
        [SerializeField] private GameObject _decoration;
        [SerializeField] private Button _menuSelectionTab;

        [SerializeField] private GameObject LeaderboardEntryRowPrefab;
        [SerializeField] private RectTransform ScrollViewContent;
        [SerializeField] private TextMeshProUGUI _titleRowTitle;

        /// <summary>
        /// Set only after a successful fetch; until then it is 0, so Toggle uses sort orders 0 and
        /// 1.
        /// </summary>
        private int _defaultSortingOrder;
        private GraphicRaycaster _raycaster;
        private bool _isLoading;
        private bool _initialize = true;

        /// <summary>
        /// Row views are created on demand and kept across fetches; rows are reused, never
        /// destroyed.
        /// </summary>
        private List<LeaderboardEntryRowBehaviour> _leaderboardEntries = new List<LeaderboardEntryRowBehaviour>();

        public GraphicRaycaster Raycaster
        {
            get
            {
                if (_raycaster == null)
                    _raycaster = GetComponent<GraphicRaycaster>();
                return _raycaster;
            }
        }

        /// <summary>
        /// Fills at most 99 rows. For example, 150 entries give ranks 1 to 99. Each rank looks up
        /// an existing row by its Rank and instantiates a new one only when none matches. Rows with
        /// ranks past the new count are left untouched.
        /// </summary>
        public void GenerateOrUpdateContent(LeaderboardResponse response)
        {
            int entriesCount = response.LeaderboardEntrys.Count;
            for (int i = 0; i < Mathf.Clamp(entriesCount, 0, 99); i++)
            {
                int rank = i + 1;
                LeaderboardEntryData entry = response.LeaderboardEntrys[i];

                // Check if the entry for this rank already exists
                LeaderboardEntryRowBehaviour existingEntry = _leaderboardEntries.FirstOrDefault(e => e.Rank == rank);
                if (existingEntry == null)
                {
                    // Instantiate the new entry at the end of the content container
                    existingEntry = Instantiate(LeaderboardEntryRowPrefab, ScrollViewContent).GetComponent<LeaderboardEntryRowBehaviour>();
                    _leaderboardEntries.Add(existingEntry);
                }

                existingEntry.Initialize(rank, entry);
            }
            // The translated pattern gets the week as {0} and the power-score range bounds as {1}
            // and {2}.
            _titleRowTitle.text = string.Format(TranslationService.Instance.Get(LocalizationKey.LeaderboardTitleRow), response.Week, response.PowerScoreRange.Min, response.PowerScoreRange.Max);

        }

        /// <summary>
        /// The escape button is disabled while the spinner runs. The spinner keeps a start/stop
        /// counter, so every true call must be matched by a false call.
        /// </summary>
        private void LoadingSpinner(bool state)
        {
            EscapeButton.IsPressable = !state;
            if (state)
                PopupManager.Instance.LoadingSpinnerController.StartLoading();
            else
                PopupManager.Instance.LoadingSpinnerController.StopLoading();
        }

        /// <summary>
        /// Runs until _isLoading is cleared by a callback or delay seconds of scaled time pass,
        /// whichever comes first. With delay 10 and a callback after 2 s, it ends after about 2 s.
        /// In both cases the spinner stops and the raycaster is turned back on.
        /// </summary>
        private IEnumerator StartLoading(int delay)
        {
            _isLoading = true;
            Raycaster.enabled = false;

            LoadingSpinner(true);

            var time = 0f;
            while (_isLoading)
            {
                time += Time.deltaTime;
                if (time >= delay)
                    break;
                yield return null;
            }

            LoadingSpinner(false);
            Raycaster.enabled = true;

            // After a timeout this clears the flag, so Initialize can run again even while the
            // earlier fetch is still pending.
            _isLoading = false;
        }

        public void Initialize(int defaultSortingOrder)
        {
            // Re-entry is refused while a load is in progress, so repeated enables don't stack
            // fetches.
            if (_isLoading)
                return;

            _titleRowTitle.text = string.Empty;

            var playerPowerScore = KingdomStateManager.Instance.Castle.GetPowerScore();
            // The score is floored at 300; a castle at 120 is queried as 300.
            playerPowerScore = Mathf.Clamp(playerPowerScore, 300, int.MaxValue);

            // Old rows are hidden before the fetch; if the fetch fails, they stay hidden.
            _leaderboardEntries.ForEach(o => o.gameObject.SetActive(false));

            StartCoroutine(StartLoading(10));
            MatchmakingManager.Instance.FetchLeaderboardData(playerPowerScore, (success, response) =>
            {
                if (success)
                {
                    GenerateOrUpdateContent(response);
                    _defaultSortingOrder = defaultSortingOrder;
                    _initialize = false;
                }
                // Cleared on success and on failure, which ends the StartLoading loop.
                _isLoading = false;
            });
        }

        public void Toggle(bool open)
        {
            // Both branches assign the same value that the conditional yields. A closed tab gets
            // the default order, and an open tab gets one higher, so it draws above the others.
            _tabCanvas.sortingOrder = !open ? _tabCanvas.sortingOrder = _defaultSortingOrder : _tabCanvas.sortingOrder = _defaultSortingOrder + 1;

            _contentPanel.SetActive(open);
            _decoration.SetActive(open);

            if (_menuSelectionTab != null)
                _menuSelectionTab.enabled = !open;
        }

        /// <summary>
        /// Chains two async calls. Every path that does not succeed clears _isLoading, as does the
        /// end of the inner callback, so the spinner always stops.
        /// </summary>
        public void LoadChallenge(LeaderboardEntryRowBehaviour entryRow)
        {
            StartCoroutine(StartLoading(10));

            PlayFabManager.Instance.GetAccountInfo(entryRow.Entry.ThirdPartyID, "", (infoResult) =>
            {
                if (infoResult.Success)
                {
                    MatchmakingManager.Instance.GetOpponent(entryRow.Entry, (success, response) =>
                    {
                        if (success)
                        {
                            // The opponent and display name are stored on the row so that
                            // ShowChallenge can read them from it.
                            entryRow.Opponent = response;
                            entryRow.ThirdPartyName = infoResult.Data.AccountInfo.TitleInfo.DisplayName;
                            ShowChallenge(entryRow);
                        }

                        _isLoading = false;
                    });
                }
                else
                    _isLoading = false;
            });
        }

        /// <summary>
        /// Needs entryRow.Opponent to be set, or the next line's ThirdPartyName assignment throws.
        /// The popup is told to return to the leaderboard. Its input field is disabled after
        /// ShowPopup, so this last assignment decides its state.
        /// </summary>
        public void ShowChallenge(LeaderboardEntryRowBehaviour entryRow)
        {
            MatchmakingManager.Instance.CachedOpponent = entryRow.Opponent;
            MatchmakingManager.Instance.CachedOpponent.ThirdPartyName = entryRow.ThirdPartyName;

            PopupManager.Instance.ChallengePopup.State = NextGameState.ToLeaderboard;
            PopupManager.Instance.ChallengePopup.ShowPopup();
            PopupManager.Instance.ChallengePopup.InputField.interactable = false;
        }
    }
}
