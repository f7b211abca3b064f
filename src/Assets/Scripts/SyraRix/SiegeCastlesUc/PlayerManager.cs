/*
 * Tracks which island themes and avatars the player owns and has selected, along with levelling
 * and the state of gauntlet and quest battles; player progress lives in the data objects held by
 * SaveLoadManager. When PlayFab reports an inventory update, purchased themes and avatars are
 * merged into the owned lists, and the current choices are reset if they are no longer owned. From
 * Start, a coroutine waits for a server connection and then polls MatchmakingManager until it
 * returns the player's server timers. CanStartGauntletChallenge reads those timers and requires 24
 * hours to have passed since the Gauntlet timer value.
 */
namespace SiegeCastles
{
    using Facebook.Unity;
    using Implementation.Central.UnityUtilities;
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using UnityEngine;
    using UnityEngine.Purchasing.Extension;
    using UnityUtilities;

    public class PlayerManager : ImmortalSingletonBase<PlayerManager>
    {
        #region Custom Events
        /// <summary>
        /// Raised only through ChangeAvatarCall; ApplyAvatar and the inventory revert change the
        /// avatar without raising it.
        /// </summary>
        public event System.Action OnAvatarChange;
        #endregion Custom Events

        #region Serialized Fields
        /// <summary>
        /// Theme catalogue searched by GetThemeData and ApplyIslandTheme, so a theme missing from
        /// it cannot be applied.
        /// </summary>
        public List<IslandThemeData> AllIslandThemes;

        /// <summary>
        /// Set by ApplyIslandTheme to the catalogue entry of the theme it applies.
        /// </summary>
        [HideInInspector] public IslandThemeData CurrentThemeData;
        #endregion Serialized Fields

        #region Fields
        /// <summary>
        /// Lets only one polling loop in GetPlayerTimers run at a time; retries started from
        /// failure callbacks exit at once while this is set.
        /// </summary>
        bool _fetchingTimers;
        /// <summary>
        /// Latest timer snapshot from the server; it is null until a fetch or SetPlayerTimer
        /// succeeds, and it is reset to null each time a polling loop starts.
        /// </summary>
        PlayerTimersDTO _playerServerTimers;
        TimeSpan _serverDelay;

        public bool ShowQuestRewardsOnReturn;

        public ServerPlayerData ServerPlayerData;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Both properties read straight through to SaveLoadManager, so they always reflect the
        /// data it currently holds.
        /// </summary>
        public PlayerData PlayerData => SaveLoadManager.Instance.CurrentPlayerData;
        public PlayerResourceData PlayerResourceData => SaveLoadManager.Instance.CurrentPlayerResources;
        public bool GauntletModeRewarded { get; private set; }
        public QuestIdentifier ActiveBattleQuest { get; private set; }
        #endregion Properties

        public void ChangeAvatarCall()
        {
            OnAvatarChange?.Invoke();
        }

        private void Awake()
        {
            InitializeSingleton(this);
        }

        void OnEnable()
        {
            // Subscribed only while enabled; OnDisable removes the same handler.
            PlayFabManager.OnInventoryUpdated += OnInventoryFetched;
        }

        void OnDisable()
        {
            PlayFabManager.OnInventoryUpdated -= OnInventoryFetched;
        }

        private void Start()
        {
            StartCoroutine(GetPlayerTimers());
        }

        /// <summary>
        /// Merges purchases from the fetched inventory into the owned lists, removes duplicates,
        /// then checks the current theme and avatar against those lists.
        /// </summary>
        private void OnInventoryFetched(IReadOnlyList<ItemInstance> inventoryItems)
        {
            foreach (IslandThemeData theme in AllIslandThemes)
            {
                // Items without an IAP product are skipped; this pass only adds purchases and
                // never removes anything already owned.
                if (theme.IAPProduct == IAPProduct.None)
                {
                    continue;
                }

                if (ProductManager.Instance.HasPurchasedTheme(theme))
                {
                    UniqueAddTheme(theme.IslandTheme);
                }
            }

            foreach (AvatarData avatar in KingdomDataStore.Reference.AvatarDatas)
            {
                if (avatar.IAPProduct == IAPProduct.None)
                {
                    continue;
                }

                if (ProductManager.Instance.HasPurchasedAvatar(avatar))
                {
                    UniqueAddAvatar(avatar.AvatarType);
                }
            }

            // Distinct keeps the first occurrence of each entry in order, so saved duplicates are
            // dropped, for example Grass, Snow, Grass becomes Grass, Snow.
            PlayerData.OwnedIslandThemes =
                PlayerData.OwnedIslandThemes.Distinct().ToList();
            PlayerData.OwnedAvatars =
                PlayerData.OwnedAvatars.Distinct().ToList();

            // The check is against the merged owned list; ApplyIslandTheme does nothing if Grass
            // is missing from AllIslandThemes.
            if (!PlayerData.OwnedIslandThemes.Contains(PlayerData.CurrentIslandTheme))
            {
                Debug.LogWarning($"Player claims to own theme {PlayerData.CurrentIslandTheme}, but PlayFab inventory does not contain the theme. Reverting to Grass");
                ApplyIslandTheme(IslandTheme.Grass);
            }

            if (!PlayerData.OwnedAvatars.Contains(PlayerData.CurrentAvatarType))
            {
                Debug.LogWarning($"Player claims to own avatar {PlayerData.CurrentAvatarType}, but PlayFab inventory does not contain it. Reverting to King");
                // Set directly, so OnAvatarChange is not raised.
                PlayerData.CurrentAvatarType = AvatarType.King;
            }
        }

        public IslandThemeData GetThemeData(IslandTheme theme)
        {
            // First throws InvalidOperationException when no entry matches, unlike
            // ApplyIslandTheme, which ignores unknown themes.
            return AllIslandThemes.First(t => t.IslandTheme == theme);
        }

        public void AddThemeAndApply(IslandTheme theme)
        {
            UniqueAddTheme(theme);
            ApplyIslandTheme(theme);
        }

        public void UniqueAddTheme(IslandTheme theme)
        {
            if (!PlayerData.OwnedIslandThemes.Contains(theme))
            {
                PlayerData.OwnedIslandThemes.Add(theme);
            }
        }

        public void UniqueAddAvatar(AvatarType avatar)
        {
            if (!PlayerData.OwnedAvatars.Contains(avatar))
            {
                // The benefits are granted only when ReleasePioneer is newly added, because an
                // already owned avatar skips this whole block.
                if (avatar == AvatarType.ReleasePioneer)
                {
                    GiveEarlyAccessBenefits();
                }

                PlayerData.OwnedAvatars.Add(avatar);
            }
        }

        public void ApplyAvatar(AvatarType avatar)
        {
            PlayerData.CurrentAvatarType = avatar;
        }

        private void Update()
        {
            // Debug hook for developers only: Escape logs both the current and the saved data
            // through SaveLoadManager.
            if (!PlayerData.IsDeveloper)
            {
                return;
            }

            if (SaveLoadManager.Instance != null && Input.GetKeyDown(KeyCode.Escape))
            {
                SaveLoadManager.Instance.LogCurrentData();
                SaveLoadManager.Instance.LogSaveData();
            }
        }

        public void ApplyIslandTheme(IslandTheme islandTheme)
        {
            IslandThemeData island = 
                AllIslandThemes
                .FirstOrDefault(t => t.IslandTheme == islandTheme);

            // An unknown theme leaves both CurrentThemeData and the saved choice unchanged.
            if (island == null)
            {
                return;
            }

            CurrentThemeData = island;
            PlayerData.CurrentIslandTheme = islandTheme;

            // The kingdom view is refreshed only when a KingdomStateManager instance exists.
            if (KingdomStateManager.Instance != null)
            {
                KingdomStateManager.Instance.KingdomController.UpdateTheme(true);
            }
        }

        /// <summary>
        /// Returns the entry matching the current theme, or index 0 if none matches; with Grass,
        /// Snow and Snow current it returns Snow, with no match it returns Grass, and an empty list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private IslandThemeData GetCurrentThemeDataFromList(List<IslandThemeData> list)
        {
            int CurrentTierIndex = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (PlayerData.CurrentIslandTheme == list[i].IslandTheme) { CurrentTierIndex = i; break; }
            }

            return list[CurrentTierIndex];
        }

        /// <summary>
        /// Can the player level up. Use RequiredExperienceForNextLevel() to see what experience points they still need.
        /// </summary>
        public bool IsPossibleToLevelUp
        {
            get
            {
                // True when held experience is equal to or greater than what ResourceManager
                // requires for the current level.
                return SaveLoadManager.Instance.CurrentPlayerResources.Experience >= ResourceManager.Instance.RequiredExperienceForNextLevel(PlayerData.PlayerLevel);
            }
        }

        /// <summary>
        /// Can / Did level up player based on how much experience the player has. Will take experience points needed to level up from the player.
        /// </summary>
        public bool LevelUpToNextLevel()
        {
            // Experience is taken first through TakeResource; the level rises only when that
            // succeeds and the current level is not 0, and every other path returns false.
            var requiredExperience = ResourceManager.Instance.RequiredExperienceForNextLevel(PlayerData.PlayerLevel);
            if (ResourceManager.Instance.TakeResource(ResourceType.Experience, requiredExperience, "LevelUp", "LevelUp", false))
            {
                if (PlayerData.PlayerLevel != 0)
                {
                    PlayerData.PlayerLevel++;
                    return true;
                }
            }

            return false;
        }

        public void GiveAlphaBenefits()
        {
            // Adds 25 of every decoration in ItemDataStore, updating existing cells and saving on
            // each call.
            foreach (DecorationItemData itemData in ItemDataStore.Reference.DecorationItemData)
            {
                InventoryManager.Instance.AddDecoration(quantity: 25, itemData.Tier, itemData.Decoration, updateExistingCells: true, save: true);
            }
        }

        public bool ShouldShowGauntletMode()
        {
            var activeEvent = EventManager.Instance.GetActiveEvent();
            if (activeEvent == null)
            {
                return false;
            }

            // Needs an active event with its gauntlet flag set and a player level above 3, so
            // level 4 or higher.
            return activeEvent.GauntletActive && PlayerData.PlayerLevel > 3;
        }

        public bool ShouldShowLeaderboard()
        {
            return true;
        }

        public void StartGauntletChallenge(bool rewarded)
        {
            GauntletModeRewarded = rewarded;
        }

        public void EndGauntletChallenge()
        {
            GauntletModeRewarded = false;
        }

        public void StartQuestBattle(QuestIdentifier quest)
        {
            ActiveBattleQuest = quest;
        }

        public void EndQuestBattle()
        {
            // Undefined marks that no quest battle is active.
            ActiveBattleQuest = QuestIdentifier.Undefined;
        }

        public bool CanStartGauntletChallenge()
        {
            if (!ShouldShowGauntletMode())
            {
                return false;
            }

            // Without a snapshot the gauntlet stays locked until the first successful fetch.
            if (_playerServerTimers == null)
            {
                return false;
            }

            var serverTime = _playerServerTimers.ServerTime;
            var timestamp = serverTime;
            // A server time of MinValue is not accepted as a valid time.
            if (timestamp == DateTime.MinValue)
            {
                return false;
            }

            var timeSpan = GetServerTimerTimeSpan(PlayerServerTimers.Gauntlet);
            // A snapshot with no Gauntlet entry allows a start.
            if (!timeSpan.HasValue)
            {
                return true;
            }

            // Example: ServerTime 10:00 with a timer value of 12:00 the previous day gives 22
            // hours, so false; 24 hours or more returns true.
            if (timeSpan.Value.TotalHours < 24.0)
            {
                return false;
            }

            return true;
        }

        private IEnumerator GetPlayerTimers()
        {
            if (_fetchingTimers)
            {
                yield break;
            }

            _fetchingTimers = true;

            // Checks every half second until PlayFabManager reports a server connection.
            while (!PlayFabManager.HasServerConnection)
            {
                yield return new WaitForSeconds(.5f);
            }

            // Cleared so CanStartGauntletChallenge returns false until this loop's fetch succeeds.
            _playerServerTimers = null;
            // One WaitForSeconds is reused for every wait; a new request goes out every 10 seconds
            // until success, so a reply slower than that leads to another request.
            var awaiter = new WaitForSeconds(10f);

            bool fetched = false;

            while (!fetched)
            {
                // The lambda captures fetched and sets it on success; failures start
                // GetPlayerTimers, which returns at once while this loop is running.
                FetchPlayerTimers(onSuccess: () =>
                {
                    fetched = true;
                });

                yield return awaiter;
            }

            // Reached on the first check after the wait that finds fetched true.
            _fetchingTimers = false;
        }

        public void FetchPlayerTimers(Action onSuccess = null, Action onFailure = null)
        {
            MatchmakingManager.Instance.FetchPlayerTimers((result, timers) =>
            {
                if (result)
                {
                    _playerServerTimers = timers;
                    onSuccess?.Invoke();
                }
                else
                {
                    // On failure polling restarts; if no loop is running, as when called from
                    // outside, this starts one that waits for a connection and retries every 10
                    // seconds.
                    StartCoroutine(GetPlayerTimers());
                    onFailure?.Invoke();
                }
            });
        }

        public void SetPlayerTimer(PlayerServerTimers timerId, Action onSuccess = null, Action onFailure = null)
        {
            MatchmakingManager.Instance.SetPlayerTimer(timerId, (result, timers) =>
            {
                if (result)
                {
                    // A successful set replaces the whole snapshot with the timers returned.
                    _playerServerTimers = timers;
                    onSuccess?.Invoke();
                }
                else
                {
                    StartCoroutine(GetPlayerTimers());
                    onFailure?.Invoke();
                }
            });
        }

        ServerTimerDTO GetServerTimer(PlayerServerTimers key)
        {
            if (_playerServerTimers == null)
            {
                return null;
            }

            // Timers are matched by the integer value of the enum; the first match wins, and the
            // result is null if there is none.
            return _playerServerTimers.Timers.FirstOrDefault(timer => timer.Key == (int)key);
        }

        public TimeSpan? GetServerTimerTimeSpan(PlayerServerTimers key)
        {
            var timer = GetServerTimer(key);
            if (timer == null)
            {
                return null;
            }

            // Elapsed time is the snapshot's ServerTime minus the timer value; the result is null
            // when there is no snapshot or no matching entry.
            return _playerServerTimers.ServerTime - timer.Value;
        }

        /// <summary>
        /// Called from UniqueAddAvatar when ReleasePioneer is first added.
        /// </summary>
        public void GiveEarlyAccessBenefits()
        {
            //Give rewards for playing during the early access release.
            InventoryManager.Instance.AddDecorationsUntilRequiredCount(Decoration.BannerAlpha, 1, 2);
            InventoryManager.Instance.AddDecorationsUntilRequiredCount(Decoration.BannerBeta, 1, 2);
        }
    }
}
