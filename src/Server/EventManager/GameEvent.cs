/*
 * Describes one timed game event with its ids, flags, popup settings, start and end times, and
 * store category rules. ToString dumps all public fields as JSON through Newtonsoft.
 */
using Newtonsoft.Json;
using System;

namespace SiegeCastles
{
    public class GameEvent
    {
        public string Id;
        public string EventID;
        public string DeeplinkID;
        public string MinimumClientVersion;
        public bool EventActive, DebugActive, GauntletActive;
        public EventPopupSettings EventPopupSettings;
        public DateTime StartTimestamp;
        public DateTime EndTimestamp;
        public string StaticProductID;
        public StoreEventCategoryRules[] StoreEventCategoryRules;

        /// <summary>
        /// Clamps at zero: with EndTimestamp at 18:00 and TimeManager reporting 17:30 it returns 30
        /// minutes, and at 18:05 it returns TimeSpan.Zero.
        /// </summary>
        public TimeSpan GetRemainingTime() 
        {
            DateTime currentDateTime = TimeManager.GetCurrentTime();

            if(EndTimestamp < currentDateTime) 
            {
                return TimeSpan.Zero;
            } 

            return EndTimestamp.Subtract(currentDateTime);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
