using System;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class ResourceManager : ImmortalSingletonBase<ResourceManager>
    {
        /// <summary>
        /// Raised at the end of every SetResource call, after the save, so listeners see values
        /// that are already persisted; it fires even when the resource type was not one SetResource
        /// handles.
        /// </summary>
        public static System.Action OnSetResource;

        public const string RewardSource = "Reward";
        public const string PurchaseSource = "Purchase";
        public const string Subtraction = "Subtraction";
        public const string RealMoneyPurchaseSource = "RealMoneyPurchase";
        /// <summary>
        /// Currency code passed to PlayFabManager and used as the resource name in hard currency
        /// analytics events.
        /// </summary>
        public const string HcKey = "HC";


        /// <summary>
        /// When true, GetMaxPowerScore skips the building and level formula and returns the fixed
        /// value 99999.
        /// </summary>
        public bool PowerScoreCheat;

        /// <summary>
        /// Set when a hard currency change is sent to the server and cleared in that request's
        /// callback, so at most one buffered change is in flight at a time.
        /// </summary>
        private bool _hcRequestInProgress;
        private const float MsToWaitOnRequestLimit = 5000; // 5s
        /// <summary>
        /// Until TimeoutRequests first runs this holds DateTime's default minimum value, so Update
        /// starts draining the buffer straight away.
        /// </summary>
        private DateTime _requestLimitEndingTime;

        private void Awake ()
        {
            InitializeSingleton(this);
        }

        /// <summary>
        /// Starts from the configured base and adds a Silo bonus only when the kingdom has more
        /// than five buildings and the Silo tier is above zero.
        /// </summary>
        public int GetMaxSpiritPoints()
        {
            var resultMaxPoints = Constants.Reference.MaxSpiritPointsBase;
            if(GenericManager<KingdomManager>.Instance.KingdomData.Buildings.Count > 5)
            {
                var siloTier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Silo].Tier;
                var siloSubtier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Silo].UpgradeLevel;
                var siloMultiplier = 10;
                if (siloTier > 0)
                {
                    // The minus 100 cancels the bonus at tier 1, subtier 0. For example, tier 2
                    // with subtier 3 gives 200 + 30 - 100 = 130 points over the base.
                    resultMaxPoints += 10 * siloTier * siloMultiplier + siloSubtier * siloMultiplier - 100;
                }
            }

            return resultMaxPoints;
        }

        /// <summary>
        /// The cost in spirit points of one battle, taken from the Farm building.
        /// </summary>
        public int GetSpiritPointsToBattle()
        {
            var defaultBattlePoints = 1;
            var battlePointsPerTier = 5;
            var battlePointsPerSubtier = 1;
            var battleBoosterTier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Farm].Tier;
            var battlePointsSubtier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Farm].UpgradeLevel;
            // A Farm tier of 0 returns 6, which equals the tier 1, subtier 0 value of 1 + 5 + 0.
            // Tier 2 with subtier 3 gives 1 + 10 + 3 = 14, so for non-negative levels the result
            // is never below 6.
            return battleBoosterTier > 0 ? defaultBattlePoints + battleBoosterTier * battlePointsPerTier + battlePointsSubtier * battlePointsPerSubtier : 6;
        }

        /// <summary>
        /// Adds 100 per player level to the Town's cumulative score. For example, level 4 with Town
        /// tier 3, subtier 2 gives 400 + (2×200 + 5×100 + 5×50) = 1550.
        /// </summary>
        public int GetMaxPowerScore()
        {
            if (PowerScoreCheat)
            {
                return 99999;
            }

            var powerScore = 0;
            var townTier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Town].Tier;
            var buildingData = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Town];
            var townSubtier = buildingData.UpgradeLevel;
            var playerLevel = GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel;
            var playerLevelPointsMultiplier = 100;
            const int extraStartTownPoints = 0;

            powerScore += playerLevel * playerLevelPointsMultiplier + GetPowerScoreForTown(townTier, townSubtier);
            powerScore += extraStartTownPoints;

            return powerScore;
        }

        /// <summary>
        /// Counts the current tier at its actual subtier and each lower tier as fully upgraded at
        /// subtier 5. Tier 0 adds nothing because PowerScorePerTownSubtier returns 0 for it and the
        /// loop never runs.
        /// </summary>
        private int GetPowerScoreForTown(int tier, int subtier)
        {
            int powerScoreForTown = 0;

            powerScoreForTown += PowerScorePerTownSubtier(tier, subtier);

            // The pre-decrement makes the first loop pass handle tier - 1 and stops before tier 0.
            while ((--tier) > 0)
            {
                powerScoreForTown += PowerScorePerTownSubtier(tier, 5);
            }

            return powerScoreForTown;
        }

        /// <summary>
        /// Looks up a per-subtier weight for tiers 1 to 5; any other tier keeps the weight of 0, so
        /// the product is 0.
        /// </summary>
        private int PowerScorePerTownSubtier(int tier, int subtier)
        {
            int sampleSubtier = 0;


            switch (tier)
            {
                case 1:
                    sampleSubtier = 50;
                    break;
                case 2:
                    sampleSubtier = 100;
                    break;
                case 3:
                    sampleSubtier = 200;
                    break;
                case 4:
                    sampleSubtier = 300;
                    break;
                case 5:
                    sampleSubtier = 500;
                    break;

            }
            // The weight scales linearly with the subtier. For example, tier 3 at subtier 2 yields
            // 200 × 2 = 400.
            return sampleSubtier * subtier;
        }

        /// <summary>
        /// Chest point capacity is the configured base plus a cumulative Treasury bonus. For
        /// example, tier 2 at subtier 4 adds 30×4 + 10×5 = 170. GetResourceMaxValue uses this value
        /// as the ChestPoints cap.
        /// </summary>
        public int MaxTreasurePoints()
        {
            var resultMaxTreasurePoints = Constants.Reference.MaxTreasurePointsBase;

            var treasuryTier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Treasury].Tier;
            var buildingData = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Treasury];
            var treasurySubtier = buildingData.UpgradeLevel;

            resultMaxTreasurePoints += GetTreasurePointsForTreasury(treasuryTier, treasurySubtier);
            return resultMaxTreasurePoints;
        }
        
        /// <summary>
        /// Uses the same accumulation scheme as GetPowerScoreForTown: the current tier counts at
        /// its real subtier and each lower tier counts at the full 5 subtiers.
        /// </summary>
        private int GetTreasurePointsForTreasury(int tier, int subtier)
        {
            int TreasurePointsForTreasury = 0;

            TreasurePointsForTreasury += TreasurePointsPerTreasurySubtier(tier, subtier);

            while ((--tier) > 0)
            {
                TreasurePointsForTreasury += TreasurePointsPerTreasurySubtier(tier, 5);
            }
            return TreasurePointsForTreasury;
        }

        /// <summary>
        /// Per-subtier Treasury weights for tiers 1 to 5; other tiers yield 0.
        /// </summary>
        private int TreasurePointsPerTreasurySubtier(int tier, int subtier)
        {
            int sampleSubtier = 0;

            switch (tier)
            {
                case 1:
                    sampleSubtier = 10;
                    break;
                case 2:
                    sampleSubtier = 30;
                    break;
                case 3:
                    sampleSubtier = 60;
                    break;
                case 4:
                    sampleSubtier = 120;
                    break;
                case 5:
                    sampleSubtier = 240;
                    break;
            }
            return sampleSubtier * subtier;
        }

        /// <summary>
        /// Pushes the retry window 5 seconds past now. Update skips the hard currency buffer until
        /// that time passes, which spaces out retries after a failed server call.
        /// </summary>
        private void TimeoutRequests(HardCurrencyChange hcChange)
        {
            Debug.LogWarning($"Hard currency request timed out with change amount {hcChange.Amount}");
            _requestLimitEndingTime = TimeManager.GetCurrentTime().AddMilliseconds(MsToWaitOnRequestLimit);
        }

        /// <summary>
        /// Runs every frame in a fixed order: level-up check, spirit point regeneration, debug
        /// keys, then at most one step of the hard currency buffer.
        /// </summary>
        private void Update ()
        {
            CheckLevelUpToNextLevel();
            TimeToGiveBattlePoints();

            // Debug
            if (Utility.GetDebugKeyDown("1"))
            {
                print(PlayerResources.Gold);
            }


            if (Utility.GetDebugKeyDown("2"))
            {
                GiveResource(ResourceType.Gold, 10, "CHEAT", "CHEAT");
                AddHardCurrency(10, "CHEAT", "CHEAT");
                print("Show me the money: ");
            }

            if (Utility.GetDebugKeyDown("3"))
            {
                print("MaxSpirit: " + GetMaxSpiritPoints());
            }

            // The buffer is only drained once the backoff set by TimeoutRequests has expired.
            if (_requestLimitEndingTime < TimeManager.GetCurrentTime())
            {
                UpdateNotResolvedHardCurrencyBuffer();
            }
        }

        /// <summary>
        /// Processes only the head of the queued hard currency changes. Each change is sent to
        /// PlayFab, and on success it is moved into the resolved dictionary keyed by its Guid.
        /// Later frames handle the next entry.
        /// </summary>
        private void UpdateNotResolvedHardCurrencyBuffer()
        {
            // Does nothing while a request is pending, while there is no server connection, or
            // when the queue is empty.
            if (_hcRequestInProgress || !PlayFabManager.HasServerConnection || PlayerResources.NotResolvedHardCurrencyChanges.Count == 0) return;

            var hcChange = PlayerResources.NotResolvedHardCurrencyChanges[0];
            // A head entry whose Guid is already resolved is dropped without a server call, so the
            // same change is never applied twice.
            if (PlayerResources.ResolvedHardCurrencyChanges.ContainsKey(hcChange.Guid))
            {
                PlayerResources.NotResolvedHardCurrencyChanges.RemoveAt(0);
                return;
            }

            // The callbacks below call RemoveAt(0) later. This works because new changes are only
            // appended and this flag stops other frames from touching the head meanwhile.
            _hcRequestInProgress = true;
            Debug.Log($"Attempting to resolve HC {hcChange.Guid} change from buffer which affects HC amount by {hcChange.Amount}");

            // A negative amount is sent as a positive subtraction together with the inventory item
            // id. On failure the entry is removed from the queue, so a failed spend is not
            // retried.
            if (hcChange.Amount < 0)
            {
                GenericManager<PlayFabManager>.Instance.SubtractVirtualCurrency(HcKey, -hcChange.Amount, hcChange.InventoryItemID,
                    (response) =>
                    {
                        if (response.Success)
                        {
                            Debug.Log(
                                $"Successfully subtracted {hcChange.Amount} from the player{(hcChange.InventoryItemID != "" ? $" for itemID {hcChange.InventoryItemID}" : "")}");
                            hcChange.OnSuccess?.Invoke();
                            GenericManager<AnalyticsManager>.Instance.SendAnalyticsResourceSpent(HcKey, -hcChange.Amount, hcChange.SourceType, hcChange.SourceId);
                            PlayerResources.ResolvedHardCurrencyChanges[hcChange.Guid] = hcChange;
                            PlayerResources.NotResolvedHardCurrencyChanges.RemoveAt(0);
                        }
                        else
                        {
                            Debug.Log($"Unable to subtract {hcChange.Amount} hc and with hc change {hcChange.Guid} {(hcChange.InventoryItemID != "" ? $" for itemID {hcChange.InventoryItemID}" : "")}");
                            TimeoutRequests(hcChange);
                            // The failed subtraction leaves the queue here. That unblocks
                            // SubtractHardCurrency, which refuses new spends while any negative
                            // change is pending.
                            PlayerResources.NotResolvedHardCurrencyChanges.RemoveAt(0);
                            hcChange.OnAttemptFail?.Invoke();
                        }

                        _hcRequestInProgress = false;
                    });
            }
            else if (hcChange.Amount > 0)
            {
                // A positive amount is added on the server. On failure the entry stays at the
                // head, so it is retried after the 5 second backoff.
                GenericManager<PlayFabManager>.Instance.AddVirtualCurrency(HcKey, hcChange.Amount,
                    (response) =>
                    {
                        if (response.Success)
                        {
                            Debug.Log($"Successfully added {hcChange.Amount} hc to the player with hc change {hcChange.Guid}");
                            hcChange.OnSuccess?.Invoke();
                            PlayerResources.ResolvedHardCurrencyChanges[hcChange.Guid] = hcChange;
                            GenericManager<AnalyticsManager>.Instance.SendAnalyticsResourceGained(HcKey, hcChange.Amount, hcChange.SourceType, hcChange.SourceId);
                            PlayerResources.NotResolvedHardCurrencyChanges.RemoveAt(0);
                        }
                        else
                        {
                            Debug.Log($"Unable to subtract {hcChange.Amount} hc with hc change {hcChange.Guid}");
                            TimeoutRequests(hcChange);
                            hcChange.OnAttemptFail?.Invoke();
                        }

                        _hcRequestInProgress = false;
                    });
            }
            else
            {
                // A zero amount needs no server call and is marked resolved at once; the flag is
                // reset here because no callback will run.
                Debug.Log($"Hc change with guid {hcChange.Guid} is zero - no changes were made");
                PlayerResources.ResolvedHardCurrencyChanges[hcChange.Guid] = hcChange;
                PlayerResources.NotResolvedHardCurrencyChanges.RemoveAt(0);
                _hcRequestInProgress = false;
            }
        }

        /// <summary>
        /// Skipped while the level-up popup is visible. If the player gained several levels, they
        /// are handled one per popup, on later frames after each popup closes.
        /// </summary>
        private void CheckLevelUpToNextLevel()
        {
            if (!GenericManager<PopupManager>.Instance.LevelUpPopup.gameObject.activeSelf)
            {
                if (GenericManager<PlayerManager>.Instance.LevelUpToNextLevel())
                {
                    GenericManager<AnalyticsManager>.Instance.SendAnalyticsLevelUp(GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel);
                    GenericManager<PopupManager>.Instance.LevelUpPopup.LoadPopup(GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel);
                }
            }
        }

        /// <summary>
        /// Regeneration only runs below the spirit cap and once more minutes have passed than the
        /// configured threshold since the last grant.
        /// </summary>
        private void TimeToGiveBattlePoints()
        {
            if (PlayerResources.SpiritPoints < GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints())
            {
                var time = (float)(TimeManager.GetCurrentTime() - GenericManager<PlayerManager>.Instance.PlayerData.LastTimeGotBattlePointsTimestamp).TotalMinutes;
                if (time > Constants.Reference.MinutesUntilGamePointsAddition)
                {
                    GiveBattlePoints(time);
                }
            }
        }

        /// <summary>
        /// The rate fills the bar from 0 to the cap in HoursToMaxedGamePoints hours. For example, a
        /// cap of 100 and 5 hours gives 30 minutes × 100 / 300 = 10 points.
        /// </summary>
        private void GiveBattlePoints(float time)
        {

            // The timestamp is reset to now in both branches, so any fractional point lost to
            // rounding is not carried over.
            var points = Mathf.RoundToInt(time * GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints() / (Constants.Reference.HoursToMaxedGamePoints * 60));
            if (PlayerResources.SpiritPoints + points < GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints())
            {
                PlayerResources.SpiritPoints += points;
                PlayerData.LastTimeGotBattlePointsTimestamp = TimeManager.GetCurrentTime();
            }
            else
            {
                PlayerResources.SpiritPoints = GenericManager<ResourceManager>.Instance.GetMaxSpiritPoints();
                PlayerData.LastTimeGotBattlePointsTimestamp = TimeManager.GetCurrentTime();
            }
        }

        /// <summary>
        /// Read from SaveLoadManager on every access, so changes go into whatever data object it
        /// currently holds and persist on its next Save.
        /// </summary>
        public PlayerResourceData PlayerResources => GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources;

        public PlayerData PlayerData => GenericManager<SaveLoadManager>.Instance.CurrentPlayerData;

        /// <summary>
        /// A non-zero amount is applied locally at once to UnverifiedGemCount and queued, and the
        /// queue is saved so it survives a restart. The server call happens later in
        /// UpdateNotResolvedHardCurrencyBuffer.
        /// </summary>
        public void AddHardCurrency(int amount, string sourceType, string sourceId, System.Action onSuccess = null, System.Action onFail = null)
        {
            // A zero amount reports failure right away and queues nothing.
            if (amount == 0)
            {
                onFail?.Invoke();
                return;
            }

            var hcChange = new HardCurrencyChange
            {
                Amount = amount, Guid = Guid.NewGuid(), SourceType = sourceType, SourceId = sourceId, OnSuccess = () =>
                {
                    onSuccess?.Invoke();
                    GenericManager<SaveLoadManager>.Instance.Save();
                }, OnAttemptFail = () =>
                {
                    onFail?.Invoke();
                    GenericManager<SaveLoadManager>.Instance.Save();
                }
            };

            Debug.Log($"Attempting to add {hcChange.Amount} to player. Current gems {PlayerResources.Gems}");

            // Both wrapper callbacks save after the caller's callback, so the resolved state is
            // persisted when the server answers.
            PlayerResources.UnverifiedGemCount += hcChange.Amount;
            PlayerResources.NotResolvedHardCurrencyChanges.Add(hcChange);
            GenericManager<SaveLoadManager>.Instance.Save();
        }

        /// <summary>
        /// The amount's sign is ignored, and the change is stored as a negative amount. Unlike
        /// AddHardCurrency, it does not touch UnverifiedGemCount, and the spend is only confirmed
        /// when the buffer reaches it.
        /// </summary>
        public void SubtractHardCurrency(int amount, string sourceType, string sourceId, string inventoryItemId = "",  Action onSuccess = null, Action onFail = null)
        {
            amount = Mathf.Abs(amount);
            // Any still pending negative change blocks a new one, so at most one subtraction waits
            // for the server at a time.
            var isWaitingConfirmationSubtractions = PlayerResources.NotResolvedHardCurrencyChanges.Any(change => change.Amount < 0); 
            if (amount > PlayerResources.Gems || amount == 0  || isWaitingConfirmationSubtractions)
            {
                onFail?.Invoke();
                return;
            }

            var hcChange = new HardCurrencyChange
            {
                Amount = -amount, Guid = Guid.NewGuid(),  SourceType = sourceType, SourceId = sourceId, InventoryItemID = inventoryItemId, OnSuccess = () =>
                {
                    onSuccess?.Invoke();
                    GenericManager<SaveLoadManager>.Instance.Save();
                }, OnAttemptFail = () =>
                {
                    onFail?.Invoke();
                    GenericManager<SaveLoadManager>.Instance.Save();
                }
            };

            Debug.Log($"Attempting to remove {hcChange.Amount} from player");


            PlayerResources.NotResolvedHardCurrencyChanges.Add(hcChange);
            GenericManager<SaveLoadManager>.Instance.Save();
        }

        public bool HasEnoughSoftCurrency(int amount)
        {
            return HasEnoughResource(ResourceType.Gold, amount);
        }

        /// <summary>
        /// Answers through PlayFabManager's data for the HC code, not through PlayerResources.Gems,
        /// which is what SubtractHardCurrency checks.
        /// </summary>
        public bool HasEnoughHardCurrency(int amount)
        {
            return GenericManager<PlayFabManager>.Instance.HasEnoughCurrency(HcKey, amount);
        }

        /// <summary>
        /// Returns false and leaves value at default for types not listed, such as Time and
        /// Workers.
        /// </summary>
        public bool GetResource<T>(ResourceType resourceType, out T value)
        {
            value = default;

            switch (resourceType)
            {
                case ResourceType.SpiritPoints:
                    // The value is boxed and then unboxed to T. Unboxing needs T to match the
                    // field's stored type exactly, otherwise it throws InvalidCastException; the
                    // callers in this class use int.
                    value = (T)(object)PlayerResources.SpiritPoints;
                    return true;
                case ResourceType.ChestPoints:
                    value = (T)(object)PlayerResources.ChestPoints;
                    return true;
                case ResourceType.Experience:
                    value = (T) (object) PlayerResources.Experience;
                    return true;
                case ResourceType.Gold:
                    value = (T) (object) PlayerResources.Gold;
                    return true;
                case ResourceType.Gems:
                    value = (T)(object)PlayerResources.Gems;
                    return true;
                case ResourceType.Scrap:
                    value = (T)(object)PlayerResources.Scrap;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the value with Convert.ToInt32. Gems has no case here, so setting Gems, Time or
        /// Workers returns false.
        /// </summary>
        private bool SetResource<T>(ResourceType resourceType, T value)
        {
            var resourceSet = false;

            switch (resourceType)
            {
                case ResourceType.SpiritPoints:
                    PlayerResources.SpiritPoints = Convert.ToInt32(value);
                    resourceSet = true;
                    break;
                case ResourceType.ChestPoints:
                    PlayerResources.ChestPoints = Convert.ToInt32(value);
                    resourceSet = true;
                    break;
                case ResourceType.Experience:
                    PlayerResources.Experience = Convert.ToInt32(value);
                    resourceSet = true;
                    break;
                case ResourceType.Gold:
                    PlayerResources.Gold = Convert.ToInt32(value);
                    resourceSet = true;
                    break;
                case ResourceType.Scrap:
                    PlayerResources.Scrap = Convert.ToInt32(value);
                    resourceSet = true;
                    break;
            }

            // The save and the OnSetResource event run on every call, even when no field was
            // changed.
            GenericManager<SaveLoadManager>.Instance.Save();
            OnSetResource?.Invoke();
            return resourceSet;
        }

        /// <summary>
        /// The float overload still reads the resource as int and compares it against the float
        /// amount.
        /// </summary>
        public bool HasEnoughResource(ResourceType resourceType, float amount)
        {
            return GetResource(resourceType, out int resourceAmount) && resourceAmount >= amount;
        }

        public bool HasEnoughResource(ResourceType resourceType, int amount)
        {
            return GetResource(resourceType, out int resourceAmount) && resourceAmount >= amount;
        }

        /// <summary>
        /// Clamps the new total at the type's cap unless canOverflow is set. For example, 95 spirit
        /// with a cap of 100 plus 10 gives 100. The analytics event reports the requested amount,
        /// not the clamped one.
        /// </summary>
        public bool GiveResource(ResourceType resourceType, int amount, string sourceType, string sourceId, bool canOverflow = false)
        {
            if (GetResource(resourceType, out int resourceAmount))
            {
                var resourceMaxValue = GetResourceMaxValue(resourceType);
                var resourceMinValue = GetResourceMinValue(resourceType);
                var calculatedAmount = ResolveResourceOverflow(resourceAmount, amount, resourceMinValue, resourceMaxValue, false, canOverflow);

                GenericManager<AnalyticsManager>.Instance.SendAnalyticsResourceGained(resourceType.ToString(), amount, sourceType, sourceId);
                return SetResource(resourceType, calculatedAmount);
            }
            return false;
        }

        /// <summary>
        /// Succeeds only when the stored amount covers the request. For example, taking 40 gold
        /// from 30 returns false, and nothing is saved or reported.
        /// </summary>
        public bool TakeResource(ResourceType resourceType, int amount, string sourceType, string sourceId, bool canUnderflow = false)
        {
            if (GetResource(resourceType, out int resourceAmount))
            {
                var resourceMaxValue = GetResourceMaxValue(resourceType);
                var resourceMinValue = GetResourceMinValue(resourceType);
                var resultReducedAmount = ResolveResourceOverflow(resourceAmount, -amount, resourceMinValue, resourceMaxValue, canUnderflow, false);
                if (resourceAmount >= amount)
                {
                    GenericManager<AnalyticsManager>.Instance.SendAnalyticsResourceSpent(resourceType.ToString(), amount, sourceType, sourceId);
                    return SetResource(resourceType, resultReducedAmount);
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a signed change and accepts it only if the result stays non-negative. For example,
        /// 10 plus -15 is rejected. A positive change is clamped at the cap because overflow is not
        /// allowed here.
        /// </summary>
        public bool AddResource(ResourceType resourceType, int amount, string sourceType, string sourceId, bool canUnderflow = false)
        {
            if (GetResource(resourceType, out int resourceAmount))
            {
                var resourceMaxValue = GetResourceMaxValue(resourceType);
                var resourceMinValue = GetResourceMinValue(resourceType);
                var calculatedAmount = ResolveResourceOverflow(resourceAmount, amount, resourceMinValue, resourceMaxValue, canUnderflow, false);

                if (resourceAmount + amount >= 0)
                {
                    GenericManager<AnalyticsManager>.Instance.SendAnalyticsResourceSpent(resourceType.ToString(), amount, sourceType, sourceId);
                    return SetResource(resourceType, calculatedAmount);
                }
            }

            return false;
        }

        /// <summary>
        /// Every type, listed or not, has a floor of 0.
        /// </summary>
        private int GetResourceMinValue(ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceType.Experience:
                case ResourceType.SpiritPoints:
                case ResourceType.ChestPoints:
                case ResourceType.Gems:
                case ResourceType.Gold:
                case ResourceType.Time:
                case ResourceType.Workers:
                case ResourceType.Scrap:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only SpiritPoints and ChestPoints have building-derived caps; Gold, Gems and the others
        /// fall through to int.MaxValue.
        /// </summary>
        private int GetResourceMaxValue(ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceType.SpiritPoints:
                    return GetMaxSpiritPoints();
                case ResourceType.ChestPoints:
                    return MaxTreasurePoints();
                case ResourceType.Experience:
                case ResourceType.Gems:
                case ResourceType.Time:
                case ResourceType.Workers:
                case ResourceType.Scrap:
                default:
                    return int.MaxValue;
            }
        }

        /// <summary>
        /// Applies a change and clamps it against only one bound: the floor for negative changes
        /// and the cap for zero or positive ones.
        /// </summary>
        private int ResolveResourceOverflow(int value, int change, int minValue, int maxValue, bool canUnderflow, bool canOverflow)
        {
            if (change < 0)
            {
                // A value already below the floor is left unchanged rather than pulled up to it;
                // the same holds above the cap in the other branch.
                if (value < minValue && !canUnderflow)
                {
                    return value;
                }
                else if (value + change < minValue && !canUnderflow)
                {
                    return minValue;
                }
            }
            else
            {
                // For example, a cap of 100 with value 120 and change +5 stays 120, while value 90
                // with change +20 becomes 100.
                if (value > maxValue && !canOverflow)
                {
                    return value;
                }
                else if (value + change > maxValue && !canOverflow)
                {
                    return maxValue;
                }
            }

            return value + change;
        }

        /// <summary>
        /// Converts remaining time or a gold amount into a gem price. BuildTime and UpgradeTime
        /// share exponent 0.69 and JobTime uses 0.45, so long jobs get cheaper per minute than
        /// builds. Types not listed cost 0.
        /// </summary>
        public int HardCurrencySubstitution(HardCurrencySubstitutionType hardCurrencySubstitutionType, int amount)
        {
            switch (hardCurrencySubstitutionType)
            {
                case HardCurrencySubstitutionType.BuildTime:
                    return HardCurrencySubstitutionForTime(amount, 0.69f);
                case HardCurrencySubstitutionType.GoldAmount:
                    return HardCurrencySubstitutionForGold(amount);
                case HardCurrencySubstitutionType.JobTime:
                    return HardCurrencySubstitutionForTime(amount, 0.45f);
                case HardCurrencySubstitutionType.UpgradeTime:
                    return HardCurrencySubstitutionForTime(amount, 0.69f);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Raises the remaining minutes to the given power and enforces a minimum of 1. For
        /// example, 3600 seconds at 0.69 gives 60^0.69 ≈ 16.9, which rounds to 17. At 0.45 the
        /// result is about 6.3, which rounds to 6. Zero seconds still costs 1.
        /// </summary>
        public int HardCurrencySubstitutionForTime(int timeLeftInSeconds, float power)
        {
            return Mathf.Clamp(Mathf.RoundToInt(Mathf.Pow(timeLeftInSeconds / 60f, power)), 1, int.MaxValue);
        }

        /// <summary>
        /// Hard currency substitution for skipping wait time for chest reward unlock.
        /// </summary>
        /// <param name="rewardItem">Outcome (reward) item to unlock the chest</param>
        /// <returns>Number of hard currency needed to skip the unlock timer</returns>
        public int HardCurrencyCostForChestRewardUnlock(RewardItemBase rewardItem)
        {
            return rewardItem.GetChestHardCurrencyPrice();
        }

        public int HardCurrencySubstitutionForGold(int goldAmount)
        {
            return 0;
        }

        /// <summary>
        /// For example, level 1 needs 1×440 - 420 = 20, level 2 needs 1.1×440 - 420 = 64, and level
        /// 5 needs (1 + 4×0.1×2)×440 - 420 = 372. Results below 0 are raised to 0.
        /// </summary>
        public int RequiredExperienceForNextLevel(int currentLevel)
        {
            return Mathf.Clamp(Mathf.RoundToInt((1 + (currentLevel - 1) * 0.1f * Mathf.Sqrt(currentLevel - 1)) * 100f * 4.4f - 420f), 0, int.MaxValue);
        }

        /// <summary>
        /// Scales a tavern-boosted base of 25 by the opponent-to-player power ratio and by the
        /// result: 2 for a victory, 0.2 for a draw, 0.1 for a defeat. Other result states give 0.
        /// </summary>
        public int ExperienceGainedFromBattle(BattleResultState battleResultState, int playerPowerScore, int opponentPowerScore)
        {
            var resultMultiplier = 0f;

            switch (battleResultState)
            {
                case BattleResultState.Victory:
                    resultMultiplier = 2f;
                    break;
                case BattleResultState.Draw:
                    resultMultiplier = 0.2f;
                    break;
                case BattleResultState.Defeat:
                    resultMultiplier = 0.1f;
                    break;
            }

            // Float division means a player score of 0 with a positive opponent score gives
            // infinity, which the clamp below reduces to 5.
            var powerScoreRatio = (float)opponentPowerScore / playerPowerScore;
            var powerScoreRatioMultiplierBorder = 5f;
            var battleExperienceOffset = ExperienceGainedFromTavern(25f);
            var calculatedExperience = Mathf.RoundToInt(Mathf.Clamp(powerScoreRatio, 1 / powerScoreRatioMultiplierBorder, powerScoreRatioMultiplierBorder) * battleExperienceOffset * resultMultiplier);
            // The cap is 10 times the base, which equals a victory at the maximum ratio of 5. For
            // example, a base of 25, a victory at ratio 2 gives 2 × 25 × 2 = 100 against a cap of
            // 250, and a draw at ratio 1 gives 5.
            var maximumExperienceValue = Mathf.CeilToInt(2 * powerScoreRatioMultiplierBorder * battleExperienceOffset);

            return Mathf.Clamp(calculatedExperience, 0, maximumExperienceValue);
        }

        /// <summary>
        /// The chest reward is set by the battle's standard spirit cost, then scaled by how many
        /// points were actually spent. For example, with a cost of 6, a victory gives 24 and
        /// spending 3 points halves it to 12. A draw gives 3 and a defeat gives RoundToInt(1.5) =
        /// 2.
        /// </summary>
        public int ChestPointsGainedFromBattle(BattleResultState battleResultState, int battlePoints)
        {
            var resultTreasurePoints = 0;
            var battleChestGain = 4;
            var battlePointsToBattle = GenericManager<ResourceManager>.Instance.GetSpiritPointsToBattle();

            switch (battleResultState)
            {
                case BattleResultState.Victory:
                    resultTreasurePoints = battlePointsToBattle * battleChestGain;
                    break;
                case BattleResultState.Draw:
                    resultTreasurePoints = Mathf.RoundToInt(battlePointsToBattle * 0.5f);
                    break;
                case BattleResultState.Defeat:
                    resultTreasurePoints = Mathf.RoundToInt(battlePointsToBattle * 0.25f);
                    break;
            }

            // The divisor is the spirit cost, which is at least 6 for non-negative building
            // levels, so it is never zero.
            return Mathf.Clamp(Mathf.RoundToInt(resultTreasurePoints * battlePoints / (float)battlePointsToBattle), 0, int.MaxValue);
        }

        /// <summary>
        /// Since log10(wins^10) is 10 × log10(wins), the result grows slowly with wins and is then
        /// scaled by the Town tier, which is at least 1. For example, 0 wins gives log10(100) = 2
        /// per tier, and 2 wins at tier 3 gives log10(1124) × 3 ≈ 9.15, which rounds to 9.
        /// </summary>
        public int CountAFKGoldReward(int wins)
        {
            float defaultGoldReward = 100f;
            float defaultGoldRewardLogarithmBase = 10f;
            int coefficientByMoneyTownBuilding = Mathf.Max(1, GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Town].Tier);
            return Mathf.RoundToInt(Mathf.Log10(Mathf.Pow(wins, defaultGoldRewardLogarithmBase) + defaultGoldReward) * coefficientByMoneyTownBuilding);
        }
        /// <summary>
        /// Caps the reward at 3; values of 3 or less are returned as they are.
        /// </summary>
        public int CountAFKMoonstoneReward(int wins)
        {
            int moonstoneReward = wins;

            if (moonstoneReward > 3)
            {
                moonstoneReward = 3;
            }

            return moonstoneReward;
        }

        /// <summary>
        /// Limits gold from battles per rolling 24-hour window. The window restarts from the first
        /// call made 86400 or more seconds after the last reset, not at a calendar boundary.
        /// </summary>
        public int GoldGainedFromBattle(int amount)
        {
            // Only PlayerData in memory is updated here; persisting it is left to a later save.
            if ((TimeManager.GetCurrentTime() - GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleTimestamp).TotalSeconds >= 86400)
            {
                GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleTimestamp = TimeManager.GetCurrentTime();
                GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleCounter = 0;
            }

            if (GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleCounter < Constants.Reference.MaxGoldPerDayFromBattle)
            {
                // A grant that would exceed the daily cap is cut to the remainder. For example, a
                // cap of 500 with 450 already granted turns a request of 100 into 50, and later
                // calls return 0 until the window resets.
                if (GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleCounter + amount > Constants.Reference.MaxGoldPerDayFromBattle)
                {
                    amount = Constants.Reference.MaxGoldPerDayFromBattle - GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleCounter;
                }

                GenericManager<PlayerManager>.Instance.PlayerData.GoldFromBattleCounter += amount;
                return amount;
            }
            return 0;
        }

        /// <summary>
        /// The cost grows as tier^(2 + upgradeLevel/5), with a linear 2 × upgradeLevel term added,
        /// and is then multiplied by tier^(tier/20 + 0.05). For example, base 100 at tier 2, level
        /// 0 gives 400 × 2^0.15 ≈ 443.8, which is truncated to 443.
        /// </summary>
        public int BuildingUpgradeCostGold(BuildingType buildingType, float baseCost, float tier, float upgradeLevel)
        {
            var baseValue = baseCost;
            var currentTier = tier;
            var currentUpgradeLevel = upgradeLevel;

            // Because upgradeLevel is a float, upgradeLevel / 5 is fractional, so each upgrade
            // level raises the exponent by 0.2.
            var firstPart = baseValue * Mathf.Pow(currentTier, 2 + currentUpgradeLevel / 5);
            var secondPart = 2 * currentUpgradeLevel;
            var thirdBase = currentTier;
            var fourthPowerCoefficient = currentTier / 20 + 0.05f;
            var thirdPart = Mathf.Pow(thirdBase, fourthPowerCoefficient);

            // The cast to int truncates toward zero instead of rounding.
            var resultCost = (int)((firstPart + secondPart) * thirdPart);

            return resultCost;
        }

        /// <summary>
        /// Linear in the upgrade level and truncated to int. For example, base 60, level 3 and
        /// multiplier 30 give 150.
        /// </summary>
        public int BuildingUpgradeTime(float baseTime, float upgradeLevel, float multiplier)
        {
            var firstPart = baseTime;
            var coefficient = upgradeLevel;
            var coefficientMultiplier = multiplier;

            var resultTime = (int)(firstPart + coefficient * coefficientMultiplier);

            return resultTime;
        }

        /// <summary>
        /// Each completed tier adds 5 upgrades, and each upgrade in tier index i is worth i + 2
        /// percent; the final tier counts only its UpgradeLevel upgrades. For example, tier 2 at
        /// level 3 gives 5×2 + 3×3 = 19 percent, so 25 becomes 29.75, which rounds to 30.
        /// </summary>
        public int ExperienceGainedFromTavern(float experience)
        {
            var tavernBonus = 0;
            var buildingData = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Tavern];

            if (buildingData.Tier > 0)
            {
                for (int i = 0; i < buildingData.Tier; i++)
                {
                    var upgradeQuantity = 5;
                    // For the last tier, 5 - (5 - UpgradeLevel) reduces to exactly UpgradeLevel.
                    if (i >= buildingData.Tier - 1)
                    {
                        upgradeQuantity -= (5 - buildingData.UpgradeLevel);
                    }

                    for (int j = 0; j < upgradeQuantity; j++)
                    {
                        tavernBonus += i + 2;
                    }
                }

                // A Tier of 0 skips this step, so only rounding is applied to the input.
                experience *= (1 + (float)tavernBonus / 100);
            }

            return Mathf.RoundToInt(experience);
        }

        /// <summary>
        /// Gold is 3 per Town tier plus 1, Gems is a fixed 2, and other types give 0.
        /// </summary>
        public int GetBoostedBattleRewards(ResourceType resourceType, int opponentsPowerScore = 0)
        {
            var townHallTargetIndex = (int)BuildingType.Town;
            var townHallTier = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[townHallTargetIndex].Tier;
            const int defaultRewardOffset = 3;
            switch (resourceType)
            {
                case ResourceType.Gold:
                    return defaultRewardOffset * townHallTier + 1;
                case ResourceType.Gems:
                    return 2;
                case ResourceType.Scrap:
                    // Scrap scales as log5 of the opponent's score times score / 30. For example,
                    // 750 gives about 4.11 × 25 ≈ 102.8, which rounds to 103. Scores of 1 or less
                    // give 0 because the logarithm base is clamped to 1.
                    return Mathf.RoundToInt(Mathf.Log(Mathf.Max(1f, opponentsPowerScore), 5f) * opponentsPowerScore / 30f);
                default:
                    return 0;
            }
        }
    }
}
