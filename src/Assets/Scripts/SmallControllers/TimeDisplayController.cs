/*
 * Shows a countdown to an end time on a label, or a configurable message once that time has
 * passed, and shows or hides an optional time-skip button. RemainingTime returns true while time
 * remains so callers can react when it runs out, and it activates its own GameObject in both
 * cases. While the first tutorial is active, the skip button is shown at the
 * farm-construction-ready step and hidden while the farm is being built.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class TimeDisplayController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _timeDisplayText;
        [SerializeField] private string _noMoreTimeRemainingMessage;
        [SerializeField] private Button _timeSkipButton;

        /// <summary>
        /// Without updateInstantly the new message only appears the next time RemainingTime finds
        /// no time left.
        /// </summary>
        public void SetNoMoreTimeRemainingMessage(string message, bool updateInstantly = false)
        {
            _noMoreTimeRemainingMessage = message;
            if (updateInstantly)
            {
                _timeDisplayText.text = _noMoreTimeRemainingMessage;
            }
        }

        public bool RemainingTime(DateTime endDateTime)
        {
            // The current time is read here and again on the next line, so the two reads can
            // differ slightly.
            if ((float)(endDateTime - TimeManager.GetCurrentTime()).TotalSeconds > 0)
            {
                var remaining = endDateTime - TimeManager.GetCurrentTime();
                var timeString = "";
                // Hours come from TotalHours, so days roll into hours: 1 day 2 h 5 min 9 s shows
                // "26:05:09". Under an hour the hours field is dropped, so 4 min 3 s shows
                // "04:03".
                var hours = Mathf.FloorToInt((float) remaining.TotalHours);
                if (hours > 0)
                {
                    timeString += hours + ":";
                }

                timeString += remaining.Minutes.ToString().PadLeft(2, '0') + ":";
                timeString += remaining.Seconds.ToString().PadLeft(2, '0');
                _timeDisplayText.text = timeString + " <sprite=38>";
                gameObject.SetActive(true);
                // During the first tutorial, states other than the two checked leave the skip
                // button as it was.
                if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
                {
                    if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.FarmConstructionTaskReady)
                    {
                        SetTimeSkipButtonActive(true);
                    }
                    else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.BuildingFarm)
                    {
                        SetTimeSkipButtonActive(false);
                    }
                }
                else
                {
                    SetTimeSkipButtonActive(true);
                }
                
                return true;
            }

            // Reached when the end time is now or in the past.
            _timeDisplayText.text = _noMoreTimeRemainingMessage;
            SetTimeSkipButtonActive(false);
            gameObject.SetActive(true);
            return false;
        }

        public void SetTimeSkipButtonActive(bool value)
        {
            // The skip button is optional, and a null reference is skipped.
            if (_timeSkipButton != null)
            {
                _timeSkipButton.gameObject.SetActive(value);
            }
        }
    }
}
