/*
 * Shows the gauntlet entry popup and switches its start button between a real challenge and
 * practice, depending on whether the player may start a challenge now. OpenPopup shows the panel
 * and draws it from cached state, then draws it again once player timers arrive from the server. A
 * real challenge first records the gauntlet timer on the server and enters the battle only when
 * that succeeds; practice enters the battle directly. While enabled, the popup is registered in
 * the master UI controller's panel list.
 */
namespace SiegeCastles
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityUtilities;

    public class GauntletPopupController : PanelControllerBase
    {
        [Header("Gauntlet Popup Controller")]
        [SerializeField]
        private Color _buttonPlayColor = Color.white;

        [SerializeField]
        private Color _buttonPracticeColor = Color.white;

        [SerializeField]
        private TextMeshProUGUI _buttonText = null;

        [SerializeField]
        private Button _startButton = null;

        [SerializeField]
        private Image _startButtonFill = null;

        [SerializeField]
        private GameObject _rewardSummary = null;

        [SerializeField]
        private TextMeshProUGUI _timer = null;

        /// <summary>
        /// Set by UpdateContent and read by StartButtonPressed to choose between the challenge path
        /// and the practice path.
        /// </summary>
        private bool _playChallenge = false;

		private void OnEnable()
		{
			UIMasterController.Instance.PanelControllers.Add(this);
		}

		private void OnDisable()
		{
			UIMasterController.Instance.PanelControllers.Remove(this);
		}

		public void OpenPopup()
        {
            // Activation must come first, because UpdateContent returns early on an inactive
            // object.
            this.gameObject.SetActive(true);
            this.UpdateContent();

            // Get Server Status
            PlayerManager.Instance.FetchPlayerTimers(
                () =>
                {
                    // Runs again after the fetch so the button and timer reflect server state; the
                    // failure callback is null.
                    this.UpdateContent();
                },
                null);
        }

        public void ClosePopup()
        {
            this.gameObject.SetActive(false);
        }

        public void StartButtonPressed()
        {
            if (_playChallenge)
            {
                PopupManager.Instance.LoadingSpinnerController.StartLoading();

                // The spinner stays up until the server answers. The battle starts only from the
                // success callback; a failure stops the spinner and shows a no-connection error.
                PlayerManager.Instance.SetPlayerTimer(
                    PlayerServerTimers.Gauntlet,
                    () =>
                    {
                        PlayerManager.Instance.StartGauntletChallenge(true);
                        PopupManager.Instance.LoadingSpinnerController.StopLoading();
                        KingdomStateManager.Instance.GoToGauntletBattle();
                    },
                    () =>
                    {
                        PopupManager.Instance.LoadingSpinnerController.StopLoading();
                        PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NoServerConnection);
                    });
            }
            else
            {
                PlayerManager.Instance.StartGauntletChallenge(false);
                KingdomStateManager.Instance.GoToGauntletBattle();
            }
        }

        public override void UpdateContent()
        {
            // Skips work while hidden; OpenPopup calls this again after activating.
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            bool canPlay = PlayerManager.Instance.CanStartGauntletChallenge();
            _startButtonFill.color = canPlay ? _buttonPlayColor : _buttonPracticeColor;
            _playChallenge = canPlay;
            UpdateTimer();
            // The retry timer and the reward summary are shown alternately: the timer only while
            // play is not allowed, the summary only while it is.
            _timer.gameObject.SetActive(!canPlay);
            _rewardSummary.SetActive(canPlay);

            LocalizationKey buttonTextKey = canPlay ? LocalizationKey.GameModePlay : LocalizationKey.GameModePractice;
            _buttonText.text = GenericManager<TranslationService>.Instance.Get(buttonTextKey.ToString());
        }

        public override void UpdateEverySecond()
        {
        }

        private void UpdateTimer()
        {
            string label = GenericManager<TranslationService>.Instance.Get(LocalizationKey.GauntletModeTryAgainIn.ToString());
            System.TimeSpan? serverTimerTimeSpan = PlayerManager.Instance.GetServerTimerTimeSpan(PlayerServerTimers.Gauntlet);

            if (serverTimerTimeSpan.HasValue)
            {
                // Remaining time is 24 hours minus the span, clamped at zero: a span of 20 h shows
                // 4 h, and 26 h shows zero.
                System.TimeSpan remainingTime = new System.TimeSpan(24, 0, 0) - serverTimerTimeSpan.Value;

                if (remainingTime < System.TimeSpan.Zero)
                {
                    remainingTime = System.TimeSpan.Zero;
                }

                _timer.text = label + " " + Utility.GetPrettyTime(remainingTime);
            }
            else
            {
                // Without a timer value, only the label is shown.
                _timer.text = label ?? "";
            }
        }
    }
}
