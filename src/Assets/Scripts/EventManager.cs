/*
 * Loads the game's event definitions from PlayFab title data under the key "Event" and answers,
 * per event, whether it is active, expired or should show a store category. It also decides
 * whether to open an event popup. Initialize must run first; until then lookups return null or
 * false. An event counts as active when its flag is set, the current time is within its start and
 * end, and the game version meets its minimum semantic version, unless DebugActive overrides all
 * three. A deep link activation from DeepLinkManager leads to ShowEventPopup, which takes the
 * first active event and runs it through a chain of checks.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Semver;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class EventManager : ImmortalSingletonBase<EventManager>
    {
        #region private variables

        /// <summary>
        /// The raw list as loaded, which can include duplicates and events with empty EventIDs.
        /// GetEvent reads from this.
        /// </summary>
        private EventWrapper _eventData;
        /// <summary>
        /// Keyed by EventID and holding only the first event for each non-empty ID. Every other
        /// lookup reads from this.
        /// </summary>
        private Dictionary<string, GameEvent> _eventLookup;
        private const string EventPath = "Event";

        #endregion

        #region MonoBehaviour Callbacks

        private void Awake()
        {
            InitializeSingleton(this);
        }

        private void OnEnable()
        {
            // Needs the DeepLinkManager instance to exist when this component is enabled;
            // OnDisable removes the same handler.
            GenericManager<DeepLinkManager>.Instance.DeepLinkActivated += DeepLinkLActivated;
        }

        private void OnDisable()
        {
            GenericManager<DeepLinkManager>.Instance.DeepLinkActivated -= DeepLinkLActivated;
        }

        #endregion

        #region public methods

        public void Initialize()
        {
            // Yields null when the title data has no usable value, which leaves the lookup empty.
            _eventData = GenericManager<PlayFabManager>.Instance.GetTitleDataValueOrDefault<EventWrapper>(EventPath, null);

            // Rebuilt on every call, so calling Initialize again drops events that are no longer
            // in title data.
            _eventLookup = new Dictionary<string, GameEvent>();
            if (_eventData != null)
            {
                foreach (GameEvent e in _eventData.Events)
                {
                    // Skips events with an empty ID. For duplicate IDs the first one wins and
                    // later ones are ignored.
                    if (!string.IsNullOrEmpty(e.EventID) && !_eventLookup.ContainsKey(e.EventID))
                    {
                        _eventLookup.Add(e.EventID, e);
                        Debug.Log("AddEvent : " + e.ToString());
                    }
                }
            }
        }

        public void DeepLinkLActivated()
        {
            ShowEventPopup();
        }

        public void ShowEventPopup()
        {
            // The first active event in dictionary enumeration order; any other active events are
            // not considered here.
            GameEvent activeEvent = GetActiveEvent();

            if (activeEvent == null)
            {
                Debug.Log("Event not active");
                return;
            }

            string eventID = activeEvent.EventID;
            Debug.Log($"Event is active : {eventID}");

            EventPopup eventPopup = GenericManager<PopupManager>.Instance.GetEventPopup(activeEvent.EventID);
            if (eventPopup == null)
            {
                Debug.Log("Event popup not found : " + eventID);
                return;
            }

            // The product is set before any of the show checks, so it is assigned even when the
            // popup ends up not opening.
            eventPopup.SetProduct(activeEvent.StaticProductID);

            // The static Force flag skips the settings, ownership, deep link and frequency checks.
            if (EventPopup.Force)
            {
                Debug.Log("Forced event");
                eventPopup.OpenPopup();
                return;
            }

            if (!activeEvent.EventPopupSettings.ShowPopup)
            {
                Debug.Log("Event popup disabled : " + eventID);
                return;
            }

            // Owning any item listed in HideIfOwnedAnyItemIDs suppresses the popup.
            if (HasAcquiredEventItem(activeEvent))
            {
                Debug.Log("Player owns related items : " + activeEvent.EventPopupSettings.HideIfOwnedAnyItemIDs);
                return;
            }

            // A matching deep link ID opens the popup. The reset stores "NULL" as the ID, so the
            // same link cannot match again this session.
            if (activeEvent.DeeplinkID == GenericManager<DeepLinkManager>.Instance.DeepLinkID)
            {
                Debug.Log("Event deep link");
                GenericManager<DeepLinkManager>.Instance.Reset();  // Reset the deeplink to prevent it to being used in this session again
                eventPopup.OpenPopup();
            }

            // The popup is too recent if it was last shown after now minus PopupFrequencyHours.
            // Example: frequency 24 and last shown 20 hours ago; the cutoff is 24 hours ago, the
            // last showing is later, so this returns. This method does not update
            // LastTimeShowedEventPopup.
            if (GenericManager<PlayerManager>.Instance.PlayerData.LastTimeShowedEventPopup >=  TimeManager.GetCurrentTime().AddHours(-activeEvent.EventPopupSettings.PopupFrequencyHours))
            {
                Debug.Log("Attempted to show popup but it was shown too recently : " + eventID);
                return;
            }

            eventPopup.OpenPopup();

        }


        public bool IsEventActive(string eventId)
        {
            GameEvent eventData = GetEventDataOrDefault(eventId);
            return IsEventActive(eventData);
        }

        /// <summary>
        /// Returns false while ActivateFirstTutorial equals 1, when the event is inactive, or when
        /// a category rule fails.
        /// </summary>
        public bool ShouldShowStoreEventCategory(GameEvent eventData)
        {
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                return false;
            }

            if (!IsEventActive(eventData))
            {
                return false;
            }

            if (!IsStoreEventCategoryValid(eventData))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only active rules count, and an event with no rules passes. A rule fails when the player
        /// owns any hide item, or when its show list is non-empty and the player owns none of those
        /// items.
        /// </summary>
        private bool IsStoreEventCategoryValid(GameEvent eventData)
        {
            foreach (StoreEventCategoryRules categoryData in eventData.StoreEventCategoryRules)
            {
                if (categoryData.Active)
                {
                    if
                    (
                        GenericManager<PlayFabManager>.Instance.HasAtLeastOneItemInInventory
                        (
                            categoryData.HideIfOwnedAnyItemIDs.ToList()
                        )
                    )
                    {
                        return false;
                    }

                    if
                    (
                        categoryData.ShowIfOwnedAnyItemIDs.Length > 0
                    && !GenericManager<PlayFabManager>.Instance.HasAtLeastOneItemInInventory
                        (
                            categoryData.ShowIfOwnedAnyItemIDs.ToList()
                        )
                    )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A null event is inactive. DebugActive makes an event active regardless of its flag, time
        /// window and version.
        /// </summary>
        public bool IsEventActive(GameEvent eventData)
        {
            if (eventData == null)
            {
                return false;
            }

            if(eventData.DebugActive)
            {
                return true;
            }

            DateTime currentTime = TimeManager.GetCurrentTime();

            // Inclusive at both ends, so an event is still in range at exactly EndTimestamp.
            bool inTimeRange = eventData.StartTimestamp <= currentTime && eventData.EndTimestamp >= currentTime;

            // Check client version meets the event requirement
            bool meetsRequiredClientVersion = false;
            try
            {
                // An empty MinimumClientVersion leaves the event inactive. A version string that
                // fails to parse is logged and also counts as not met.
                meetsRequiredClientVersion =
                    !string.IsNullOrEmpty(eventData.MinimumClientVersion) &&
                    SemVersion.Parse(GenericManager<SaveLoadManager>.Instance.GameVersion) >= SemVersion.Parse(eventData.MinimumClientVersion);
            }
            catch (Exception e)
            {
                Debug.LogError("IsEventActive version check failed: " + e.Message);
            }

            return eventData.EventActive && inTimeRange && meetsRequiredClientVersion;
        }

        /// <summary>
        /// Expired means EndTimestamp is at or before now. An unknown ID, or a call before
        /// Initialize, gives false.
        /// </summary>
        public bool IsEventExpired(string eventId)
        {
            GameEvent eventData = GetEventDataOrDefault(eventId);

            if (eventData != null)
            {
                DateTime currentTime = TimeManager.GetCurrentTime();
                return eventData.EndTimestamp <= currentTime;
            }

            return false;
        }

        ///LEGACY 4.8
        public bool HasEvent(string Id)
        {
            // Matches on the Id field rather than the EventID key, by scanning every value.
            if(_eventLookup == null)
            {
                return false;
            }

            foreach (GameEvent eventData in _eventLookup.Values)
            {
                if (eventData.Id == Id)
                {
                    return true;
                }
            }

            return false;
        }

        ///LEGACY 4.8
        public GameEvent GetEvent(string Id)
        {
            // Scans the raw list, so it can return events that were left out of the lookup, such
            // as those with empty EventIDs or duplicate EventIDs.
            if(_eventData == null)
            {
                return null;
            }

            foreach (GameEvent eventData in _eventData.Events)
            {
                if (eventData.Id == Id)
                {
                    return eventData;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null before Initialize or when no event is active.
        /// </summary>
        public GameEvent GetActiveEvent()
        {
            if(_eventLookup == null)
            {
                return null;
            }

            foreach (GameEvent eventData in _eventLookup.Values)
            {
                if (IsEventActive(eventData))
                {
                    return eventData;
                }
            }

            return null;
        }

  

        /// <summary>
        /// Checks each listed ID separately; an empty list gives false.
        /// </summary>
        public bool HasAcquiredEventItem(GameEvent gameEvent)
        {
            foreach (string eventItemId in gameEvent.EventPopupSettings.HideIfOwnedAnyItemIDs)
            {
                if (GenericManager<PlayFabManager>.Instance.HasItemInInventory(eventItemId))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns null before Initialize, for a null or empty ID, and for an unknown ID.
        /// </summary>
        public GameEvent GetEventDataOrDefault(string eventId)
        {
            if(_eventLookup == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(eventId))
            {
                return null;
            }

            if (_eventLookup.TryGetValue(eventId, out GameEvent eventData))
            {
                return eventData;
            }

            return null;
        }

        #endregion
    }
}
