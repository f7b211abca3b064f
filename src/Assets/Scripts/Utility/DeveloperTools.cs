/*
 * A MonoBehaviour of developer actions meant to be wired to UI buttons and input fields set in the
 * inspector. Most methods reach straight into singleton managers (SaveLoadManager,
 * ResourceManager, InventoryManager, PlayerManager, AdManager, PopupManager, QuestManager,
 * ProductManager, KingdomManager) and change or log their state in a single call. Resource and
 * hard-currency grants all pass CheatSource as both source arguments. The ad, logging, AFK-reward
 * and reset actions first return early unless the current player is flagged as a developer; the
 * grant, level, time, quest, store and building actions have no such check. The analytics flag is
 * kept in a static field, so it is shared across instances and readable without a reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityUtilities;
using Random = UnityEngine.Random;
using TMPro;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class DeveloperTools : MonoBehaviour
    {
        /// <summary>
        /// Read by ShowAFKReward, which parses its text as an integer to choose how many matches
        /// the AFK reward popup covers.
        /// </summary>
        [SerializeField]
        private TMPro.TMP_InputField BattleResultCount = default;
        [SerializeField]
        private TMPro.TMP_InputField DebugBattleIndex = default;
        /// <summary>
        /// Panel whose visibility ToggleDevButtons flips.
        /// </summary>
        [SerializeField]
        private GameObject DevButtons = default;  
        /// <summary>
        /// Label that shows the analytics flag as "True" or "False" after each ToggleAnalytics
        /// call.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI AnalyticsStateText = default;
        [SerializeField]
        private CastleFileSavingSlots _castleFileSavingSlots = default;

        /// <summary>
        /// Static, so every DeveloperTools instance and any other code see one shared value through
        /// SendAnalytics; it starts as false.
        /// </summary>
        private static bool _sendAnalytics = default;
        [SerializeField]
        public static bool SendAnalytics { get { return _sendAnalytics; } }
        /// <summary>
        /// Passed as both source arguments of every GiveResource and AddHardCurrency call in this
        /// class, so all those grants are tagged the same way.
        /// </summary>
        public const string CheatSource = "CHEAT";

        /// <summary>
        /// Toggle developer buttons.
        /// </summary>
        public void ToggleDevButtons()
        {
            // Inverts the current active state instead of setting a fixed one, so each call
            // alternates between shown and hidden.
            DevButtons.SetActive(!DevButtons.activeSelf);
        }

        public void SetLevel(int level)
        {
            // Writes the level directly and zeroes experience, so the player begins the new level
            // with none. It then saves locally, syncs with the cloud, and only after that shows
            // the level-up popup for the given level.
            SaveLoadManager.Instance.CurrentPlayerData.PlayerLevel = level;
            SaveLoadManager.Instance.CurrentPlayerResources.Experience = 0;
            SaveLoadManager.Instance.Save();
            SaveLoadManager.Instance.SyncWithCloud();
            PopupManager.Instance.LevelUpPopup.LoadPopup(level);
        }
        
        public void ShowInterstitial()
        {
            // Non-developer players return here silently, with no ad requested.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;

            // Requests an interstitial tagged with the NextBattle source; closing and failing both
            // only log, and nothing is granted either way.
            AdManager.Instance.AdvertisementService.ShowInterstitial(new ShowAdOptions()
            {
                Source = InterstitialAdSource.NextBattle.ToString(),
                OnClosed = () =>
                {
                    Debug.Log("Success interstitial");
                },
                OnFailed = () =>
                {
                    Debug.Log("Failed interstitial");
                }
            });
        }

        public void ToggleAnalytics()
        {
            // Flips the shared static flag, then mirrors it on the label. For example, starting
            // from false, one call sets true and the label reads "True"; a second call restores
            // false.
            _sendAnalytics = !_sendAnalytics;
            AnalyticsStateText.text = SendAnalytics.ToString();
        }

        /// <summary>
        /// Gives the player a lot of resources and items.
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="items"></param>
        /// <param name="level"></param>
        public void CheatResourcesAndItems(int resources, int items, int level)
        {
            // Adds the Autumn and Winter themes through UniqueAddTheme before any resources are
            // granted.
            PlayerManager.Instance.UniqueAddTheme(IslandTheme.Autumn);
            PlayerManager.Instance.UniqueAddTheme(IslandTheme.Winter);
            
            // Gold, spirit points, chest points and scrap each receive the full resources amount,
            // and hard currency receives the same number below. For example, resources = 5000
            // gives 5000 of each of the four plus 5000 hard currency.
            ResourceManager.Instance.GiveResource(ResourceType.Gold, resources, CheatSource, CheatSource);
            ResourceManager.Instance.GiveResource(ResourceType.SpiritPoints, resources, CheatSource, CheatSource);
            ResourceManager.Instance.GiveResource(ResourceType.ChestPoints, resources, CheatSource, CheatSource);
            ResourceManager.Instance.GiveResource(ResourceType.Scrap, resources, CheatSource, CheatSource);
            // The level is set directly on the player data here, without the experience reset,
            // cloud sync or level-up popup that SetLevel performs.
            PlayerManager.Instance.PlayerData.PlayerLevel = level;
            ResourceManager.Instance.AddHardCurrency(resources, CheatSource, CheatSource);

            // Adds items blocks of every listed material tier: wood, stone and iron at T1 to T4
            // and crystal at T1 to T3, fifteen calls in all.
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT3);
            
            // Interior types with three tiers get items copies of tiers 1, 2 and 3 each;
            // StarCaller, BlackHole and NoClip below get only tier 1.
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Archers);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Archers);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Archers);

            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.StarCaller);
            
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.BlackHole);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.NoClip);

            // Each of the four weapon types receives items copies of tiers 1 through 4, sixteen
            // calls in all.
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Catapult);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Ballista);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Trebutchet);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Cannon);
            
            // Decorations
            foreach (var decorationItemData in ItemDataStore.Reference.DecorationItemData)
            {
                // Uses each decoration entry's own tier and type from the item data store, so
                // every entry listed there is granted items times.
                InventoryManager.Instance.AddDecoration(items, decorationItemData.Tier, decorationItemData.Decoration);
            }
            
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Pikemen);
            
            // Avatars
            PlayerManager.Instance.UniqueAddAvatar(AvatarType.ReleasePioneer);
            // Avatars are added through UniqueAddAvatar, four in this overload against one in the
            // parameterless one.
            PlayerManager.Instance.UniqueAddAvatar(AvatarType.HoodedQueen1);
            PlayerManager.Instance.UniqueAddAvatar(AvatarType.Viking1);
            PlayerManager.Instance.UniqueAddAvatar(AvatarType.YoungKing1);
            // Advances the StarCaller unlock quest fragment by 1, alongside the StarCaller
            // interior granted above.
            QuestManager.Instance.UpdateFragments(QuestFragmentType.StarCallerUnlock, 1);
            // Saves once, after every grant above has been applied, rather than after each
            // individual call.
            SaveLoadManager.Instance.Save(false);
        }

        /// <summary>
        /// Fixed-amount variant: 10000 gold and 10000 hard currency, 1000 spirit points and 1000
        /// chest points, the Autumn theme and one avatar. It gives no scrap and leaves the player
        /// level unchanged.
        /// </summary>
        public void CheatResourcesAndItems()
        {
            PlayerManager.Instance.UniqueAddTheme(IslandTheme.Autumn);
            ResourceManager.Instance.GiveResource(ResourceType.Gold, 10000, CheatSource, CheatSource);
            ResourceManager.Instance.GiveResource(ResourceType.SpiritPoints, 1000, CheatSource, CheatSource);
            ResourceManager.Instance.GiveResource(ResourceType.ChestPoints, 1000, CheatSource, CheatSource);
            ResourceManager.Instance.AddHardCurrency(10000, CheatSource, CheatSource);

            // Every block, interior and weapon call below uses this count, so each listed item is
            // granted 10 times.
            int items = 10;
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.WoodT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.StoneT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT3);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.IronT4);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT1);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT2);
            InventoryManager.Instance.AddRoomBlock(items, BlockMaterial.CrystalT3);
            
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ArcaneShield);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ArcaneElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.FireElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.ElectricElement);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Footmen);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Archers);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Archers);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Archers);

            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.StarCaller);
            
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.BlackHole);
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.NoClip);

            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Catapult);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Catapult);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Ballista);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Ballista);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Trebutchet);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Trebutchet);
            
            InventoryManager.Instance.AddWeapon(items, 1, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 2, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 3, TowerTopArmStatus.Cannon);
            InventoryManager.Instance.AddWeapon(items, 4, TowerTopArmStatus.Cannon);

            foreach (var decorationItemData in ItemDataStore.Reference.DecorationItemData)
            {
            }
            
            InventoryManager.Instance.AddInterior(items, 1, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 2, RoomInterior.Pikemen);
            InventoryManager.Instance.AddInterior(items, 3, RoomInterior.Pikemen);
            
            // Avatars
            PlayerManager.Instance.UniqueAddAvatar(AvatarType.ReleasePioneer);
            
            QuestManager.Instance.UpdateFragments(QuestFragmentType.StarCallerUnlock, 1);
            // Saves once after all the grants, as the parameterised overload does.
            SaveLoadManager.Instance.Save(false);
        }
        public void ResetAndRestartGame()
        {
            // Does nothing for non-developer players, so their save data cannot be cleared from
            // here.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;
            Debug.Log("Resetting and restarting the game");
            // Clears every save through SaveLoadManager, then quits the application; Unity ignores
            // Application.Quit while running in the editor.
            SaveLoadManager.Instance.ClearAllData();
            Application.Quit();
        }
        public void TimeskipButtonPressed()
        {
            // Adds one day to TimeManager's static CheatedDays counter on each press; CheatHours
            // and CheatMinutes below raise their own counters the same way, by one per call.
            TimeManager.CheatedDays++;
        }
        /// <summary>
        /// Skips ahead in time by 1 hour.
        /// </summary>
        public void CheatHours()
        {
            TimeManager.CheatedHours++;
        }

        /// <summary>
        /// Skips ahead in time by 1 minute.
        /// </summary>
        public void CheatMinutes()
        {
            TimeManager.CheatedMinutes++;
        }
        /// <summary>
        /// Shows a rewarded ad with the ad service.
        /// </summary>
        public void ShowRewarded()
        {
            // Non-developer players return here without any ad being requested.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;

            // Requests a rewarded ad with no particular source. Only success grants anything, 1
            // gold tagged with CheatSource, while a failed ad and an unavailable ad both just log
            // the same message.
            AdManager.Instance.ShowRewardedAd(RewardedAdSource.None,
                rewardedAdDidSucceed: () =>
                {
                    Debug.Log("Success rewarded");
                    ResourceManager.Instance.GiveResource(ResourceType.Gold, 1, CheatSource, CheatSource);
                },
                rewardedAdDidFail: () =>
                {
                    Debug.Log("Failed rewarded");
                },
                rewardedAdIsNotAvailable: () =>
                {
                    Debug.Log("Failed rewarded");
                });
        }

        /// <summary>
        /// Shows the AFK rewards for a certain number of matches.
        /// </summary>
        public void ShowAFKReward()
        {
            // Non-developer players return before the input field is read.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;
            try
            {
                // int.Parse throws on empty or non-numeric text. The catch logs the text it was
                // given and rethrows, so the exception still reaches the caller and no popup is
                // shown.
                PopupManager.Instance.AFKMatchRewardPopup.LoadPopup(int.Parse(BattleResultCount.text));
            }
            catch
            {
                Debug.Log($"Invalid string {BattleResultCount.text}");
                throw;
            }
        }

        /// <summary>
        /// Prints the active features to the console.
        /// </summary>
        public void PrintActiveFeature()
        {
            // Non-developer players return before anything is logged.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;
            // Serializes to JSON the feature definitions for the NextBattle and ReturnToKingdom
            // interstitial sources, then the chest reward unlock type, one log line each.
            Debug.Log(JsonConvert.SerializeObject(FeatureManager.Instance.GetFeatureDefinition(InterstitialAdSource.NextBattle)));
            Debug.Log(JsonConvert.SerializeObject(FeatureManager.Instance.GetFeatureDefinition(InterstitialAdSource.ReturnToKingdom)));
            Debug.Log(JsonConvert.SerializeObject(FeatureManager.Instance.GetChestRewardUnlockType()));
        }

        /// <summary>
        /// Prints the save data to the console.
        /// </summary>
        public void PrintSaves()
        {
            // Non-developer players return before the save data is logged.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;
            SaveLoadManager.Instance.LogSaveData();
        }
        /// <summary>
        /// Prints the current save data to the console.
        /// </summary>
        public void PrintState()
        {
            // Non-developer players return before either state is logged.
            if (!PlayerManager.Instance.PlayerData.IsDeveloper)
                return;
            // Logs the current save data first, then the advertisement service state, as two
            // separate outputs.
            SaveLoadManager.Instance.LogCurrentData();
            AdManager.Instance.AdvertisementService.LogState();
        }
        
        /// <summary>
        /// Tests a generic reward.
        /// </summary>
        public void GenericRewardsTest()
        {
            // Builds a fixed queue of two rewards, 10 gems then 20 gold, in that order. The popup
            // receives the queue through SetRewards before LoadReward is called.
            var rewards = new Queue<GenericRewardItem>();
            rewards.Enqueue(new GenericRewardItem(GenericRewardType.Gems, 10));
            rewards.Enqueue(new GenericRewardItem(GenericRewardType.Gold, 20));
            PopupManager.Instance.GenericRewardsPopup.SetRewards(rewards);
            PopupManager.Instance.GenericRewardsPopup.LoadReward(); 
        }

        public void AdvanceActiveQuest()
        {
            // Takes only the first active quest. With no active quests, FirstOrDefault yields null
            // and nothing is advanced.
            var quest = QuestManager.Instance.GetActiveQuests().FirstOrDefault();
            if (quest != null)
                QuestManager.Instance.AdvanceQuest(quest.QuestIdentifier);
        }

        public void ShowReviewPopup()
        {
            PopupManager.Instance.ReviewRequestPopup.ShowPopup();
        }

        /// <summary>
        /// Clears the bundle interval and both purchase flags. Then, for each bundle product, it
        /// removes the expired mark, the developer purchase record and the active timed-bundle
        /// entry, and saves once at the end.
        /// </summary>
        public void ResetStarterPacks()
        {
            var productManager = ProductManager.Instance;
            var storeData = productManager.StoreData;
            
            // Sets the next bundle interval to its type's default value.
            storeData.NextBundleInterval = default;
            SaveLoadManager.Instance.CurrentStoreData.HasPurchases = false;
            SaveLoadManager.Instance.CurrentStoreData.HasBundlePurchases = false;

            // Iterates by index over the store's product list, handling one product per pass.
            for (var i = 0; i < productManager.StoreData.StoreProducts.Count; i++)
            {
                var product = productManager.StoreData.StoreProducts[i];
                // Non-bundle products are skipped, so only bundles are reset.
                if (product.IsBundle == false)
                    continue;
   
                var id = product.GetId();

                // The expired mark, the developer purchase record and the timed-bundle entry are
                // all removed for the same product id.
                storeData.RemoveExpiredProduct(product);
                Debug.Log(($"DEV: Reset timed bundle {id}"));
                productManager.RemoveDeveloperPurchasedItem(id);
                storeData.RemoveActiveTimedBundle(product.GetId());
            }
            
            SaveLoadManager.Instance.Save(false);
        }
        
        public void ExpireCurrentBundle()
        {
            // Works on the active timed bundles held by the product manager's store data.
            var storeData = ProductManager.Instance.StoreData;
            var productManager = ProductManager.Instance;
            
            foreach (var bundle in storeData.ActiveTimedBundles)
            {
                // Only bundles that have been offered and are not yet expired are acted on; all
                // others are skipped.
                if (!bundle.HasOffered || bundle.HasExpired())
                    continue;
                
                // Looks up the store product by the bundle's id, so the expiry and state calls
                // below act on the product rather than on the bundle entry.
                var product = storeData.GetStoreProduct(bundle.BundleId);
                storeData.MakeProductExpired(product);
                productManager.ResolveProductState(product);
                // After the product is marked expired and its state re-resolved, its entry is
                // removed from the active timed bundles.
                storeData.RemoveActiveTimedBundle(product.GetId());
                Debug.Log(($"DEV: Found active bundle and expired it: {bundle.BundleId}"));
            };
        }
        
        /// <summary>
        /// Cheat scrap.
        /// </summary>
        /// <param name="amount">The amount to be given.</param>
        public void CheatScrap(int amount)
        {
            // Grants scrap by the given amount through GiveResource.
            ResourceManager.Instance.GiveResource(ResourceType.Scrap, amount, CheatSource, CheatSource);
        }

        /// <summary>
        /// Upgrade all eligible buildings.
        /// </summary>
        /// <param name="amount">The amount to be upgraded.</param>
        public void UpgradeBuildings(int amount)
        {
            // Moves each building one step according to the sign of amount. A positive amount
            // raises the level within the current tier up to the tier requirement, or advances the
            // tier once the level is at that cap. A negative amount lowers the level, or drops a
            // tier at level 1. Zero changes nothing but still refreshes each view.
            foreach (var buildingDetail in KingdomManager.Instance.KingdomData.Buildings)
            {
                // Buildings with no instance in the kingdom controller are skipped, so only
                // buildings that have one are changed.
                var building = KingdomStateManager.Instance.KingdomController.GetBuilding(buildingDetail.BuildingType);
                if (building == null) 
                    continue;

                var buildingSettings = KingdomDataStore.BuildingSettingsByType(buildingDetail.BuildingType);
                
                // Buildings in AlwaysEnabled mode are never changed.
                if (buildingSettings.BuildingMode == BuildingMode.AlwaysEnabled)
                    continue;
                
                if (amount > 0)
                {
                    // Above tier 0 and below the tier's requirement, the level rises by amount but
                    // is clamped to that requirement. For example, tier 2, level 3, requirement 5
                    // and amount 4 gives min(7, 5) = 5.
                    if (buildingDetail.Tier > 0 && buildingDetail.UpgradeLevel < buildingSettings.Tiers[buildingDetail.Tier].TierUpgradeLevelRequirement)
                    {
                        buildingDetail.UpgradeLevel =
                            Mathf.Clamp(
                                buildingDetail.UpgradeLevel + amount,
                                0,
                                buildingSettings.Tiers[buildingDetail.Tier].TierUpgradeLevelRequirement);
                    }
                    else if ((buildingDetail.UpgradeLevel == buildingSettings.Tiers[buildingDetail.Tier].TierUpgradeLevelRequirement || 
                              (buildingDetail.UpgradeLevel == 1 && buildingDetail.Tier == 0)) && 
                             buildingSettings.Tiers[buildingDetail.Tier].UpgradeableToNextTier)
                    {
                        // Reached when the level already equals the requirement, or at tier 0 and
                        // level 1, and only if the tier allows upgrading. The building then moves
                        // up one tier and restarts at level 1; for example, tier 2 at level 5 with
                        // requirement 5 becomes tier 3 at level 1, whatever the size of amount. So
                        // a building that has just reached the cap needs a second call to change
                        // tier.
                        buildingDetail.Tier++;
                        buildingDetail.UpgradeLevel = 1;
                    }
                }
                else if (amount < 0)
                {
                    if (buildingDetail.Tier > 0 && buildingDetail.UpgradeLevel > 1)
                    {
                        // Above tier 0 and above level 1, the level drops by amount with no clamp;
                        // for example, level 4 with amount -2 gives level 2.
                        buildingDetail.UpgradeLevel += amount;
                    }
                    else if (buildingDetail.UpgradeLevel <= 1 && buildingDetail.Tier > 1)
                    {
                        // At level 1 or below with a tier above 1, the building drops one tier and
                        // takes the lower tier's requirement as its new level. For example, tier 3
                        // at level 1 becomes tier 2 at tier 2's requirement. A building at tier 1
                        // is never lowered to tier 0 here.
                        buildingDetail.Tier--;
                        buildingDetail.UpgradeLevel = buildingSettings.Tiers[buildingDetail.Tier].TierUpgradeLevelRequirement;
                    }
                }
                
                // Every building that passes the two skips has its view refreshed, whether or not
                // a branch changed it.
                building.UpdateBuildingView();
            }
            // The UI refresh and the kingdom save run once, after all buildings have been visited.
            UIMasterController.Instance.UpdateUI();
            KingdomManager.Instance.SaveKingdomData();
        }

        /// <summary>
        /// Manipulate bread.
        /// </summary>
        /// <param name="amount">The amount to manipulate.</param>
        public void ManipulateBread(int amount)
        {
            // Grants SpiritPoints by amount, passing the value, including a negative one, straight
            // to GiveResource.
            ResourceManager.Instance.GiveResource(ResourceType.SpiritPoints, amount, CheatSource, CheatSource);
        }

        /// <summary>
        /// Cheat chests.
        /// </summary>
        /// <param name="amount">The amount of chest to be given.</param>
        public void CheatChest(int amount)
        {
            // Grants chest points by the given amount through GiveResource.
            ResourceManager.Instance.GiveResource(ResourceType.ChestPoints, amount, CheatSource, CheatSource);
        }

        /// <summary>
        /// Cheat gold.
        /// </summary>
        /// <param name="amount">The amount to be given.</param>
        public void CheatGold(int amount)
        {
            // Grants gold by the given amount through GiveResource.
            ResourceManager.Instance.GiveResource(ResourceType.Gold, amount, CheatSource, CheatSource);
        }

        /// <summary>
        /// Cheat gems.
        /// </summary>
        /// <param name="amount">The amount to be given.</param>
        public void CheatGems(int amount)
        {
            // Gems go through AddHardCurrency instead of GiveResource.
            ResourceManager.Instance.AddHardCurrency(amount, CheatSource, CheatSource);
        }

        /// <summary>
        /// Starts a debug battle.
        /// </summary>
        public void StartDebugBattle()
        {
            // Orders a screen transition and then sets the next game state to the debug battle;
            // StartGauntletBattle follows the same two steps with the gauntlet state.
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToDebugBattle);
        }

        /// <summary>
        /// Starts a gauntlet battle
        /// </summary>
        public void StartGauntletBattle()
        {
            TransitionManager.Instance.OrderTransition(0.5f, 1f);
            StateManager.Instance.ChangeNextState(NextGameState.ToGauntletBattle);
        }
    }
}
