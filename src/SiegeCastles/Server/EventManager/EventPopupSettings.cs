/*
 * Event popup settings: a show flag, a frequency in hours and a list of item ids.
 */
using Newtonsoft.Json;

namespace SiegeCastles
{
    public class EventPopupSettings
    {
        public bool ShowPopup;
        public int PopupFrequencyHours;
        public string[] HideIfOwnedAnyItemIDs;
    }
}
