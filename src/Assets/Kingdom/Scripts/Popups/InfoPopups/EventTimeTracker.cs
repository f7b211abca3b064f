/*
 * Every frame, writes the active event's remaining time plus an inline TextMeshPro sprite tag into
 * the attached text, or clears the text when no event is active.
 */
namespace SiegeCastles
{
    using TMPro;
    using UnityEngine;
    using UnityUtilities;

    public class EventTimeTracker : MonoBehaviour
    {
        private TextMeshProUGUI _text;
        private GameEvent _eventData;

        private void Awake()
        {
            // Requires a TextMeshProUGUI on the same object.
            this._text = this.GetComponent<TextMeshProUGUI>();
        }

        private void Update()
        {
            this.UpdateTracker();
        }

        public void UpdateTracker()
        {
            _eventData = GenericManager<EventManager>.Instance.GetActiveEvent();

            if (_eventData == null)
            {
                this._text.text = "";
                return;
            }

            this._text.text = Utility.GetPrettyTime(_eventData.GetRemainingTime()) + " <sprite=38>";
        }
    }
}
