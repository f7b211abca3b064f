using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;
using Object = UnityEngine.Object;

namespace SiegeCastles.Tests
{
    /// <summary>Chests, coupon codes, rewarded ads and interstitials, feature toggles from title data, level-up rewards.</summary>
    public class ChestsCouponsAdsTests
    {
        private static ResourceManager Resources => GenericManager<ResourceManager>.Instance;
        private static SaveLoadManager Saves => GenericManager<SaveLoadManager>.Instance;
        private static FeatureManager Features => GenericManager<FeatureManager>.Instance;

        /// <summary>Taps the button as soon as it is shown, then runs a few frames.</summary>
        private static void Tap(string button, int maxFrames = 300)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), maxFrames), button + " shown");
            Engine.Run(5);
        }

        private static int Resource(ResourceType type)
        {
            Resources.GetResource(type, out int value);
            return value;
        }

        private static int InventoryCount()
        {
            InventoryData inventory = Saves.CurrentInventoryData;
            return inventory.RoomBlocks.Sum(i => i.Quantity) + inventory.Weapons.Sum(i => i.Quantity)
                   + inventory.Interiors.Sum(i => i.Quantity) + inventory.Decorations.Sum(i => i.Quantity);
        }

        private static void EnterCode(string code)
        {
            Tap("RedeemCodeButton");
            Assert.True(Engine.RunUntil(() => GameHost.Type("RedeemCodeInput", code), 100), "code typed");
            Tap("CheckCode");
        }

        [Fact]
        public void PlayerOpensAChestPicksOneUnlocksOneByAdAndOneByGemsAcceptsAndRerolls()
        {
            BootReturningPlayerToKingdom();
            Tap("GoToChest");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Chest, 300));
            ChestData chest = Saves.CurrentChestData;

            // Too few chest points: the open is refused.
            Tap("OpenChest");
            Assert.False(chest.Opened);

            Resources.GiveResource(ResourceType.ChestPoints, 100, "Test", "Test");
            Resources.AddHardCurrency(100, "Test", "Test");
            Engine.Run(60);
            Tap("Next");
            Assert.Equal(1, chest.Rarity); // the second tier, 100 points
            Tap("Prev");
            Assert.Equal(0, chest.Rarity); // the first tier, 50 points
            Tap("OpenChest");
            Assert.True(chest.Opened);
            Assert.Equal(50, Resource(ResourceType.ChestPoints));
            Assert.Equal(3, chest.Rewards.Select(r => (r.RewardType, r.Tier)).Distinct().Count());

            int inventoryAndResources = InventoryCount() + Resource(ResourceType.Gold) + Resource(ResourceType.Scrap);
            Tap("SlotClick0", 200);
            Assert.True(chest.Rewards[0].Claimed);
            Tap("PlayAdOnChestRewardSlot1");
            Engine.Run(5);
            Assert.True(chest.Rewards[1].Claimed && chest.Rewards[1].AdReward);
            int gems = Resource(ResourceType.Gems);
            Tap("HardCurrencySpendingComponent2");
            Tap("Confirm");
            Assert.True(Engine.RunUntil(() => chest.Rewards[2].Claimed, 300), "slot unlocked by gems");
            Assert.True(Resource(ResourceType.Gems) < gems);

            Tap("AcceptRewards");
            Assert.False(chest.Opened);
            Assert.True(InventoryCount() + Resource(ResourceType.Gold) + Resource(ResourceType.Scrap) > inventoryAndResources);
            // The chest's analytics event (a PlayFab player event) tells the free pick, the ad and the gems apart.
            JToken chestEvent = JObject.Parse(File.ReadAllText(PlayFab.PlayFabStandInServer.StateFilePath)).SelectTokens("Accounts.*.Events[*]")
                .Concat(Saves.CurrentBehaviourData.UnsentEvents.Select(JToken.FromObject)).Last(e => (string)e["EventName"] == "chest");
            Assert.Equal(new[] { ChestRewardClaimType.Free, ChestRewardClaimType.Ad, ChestRewardClaimType.HardCurrency },
                chestEvent["Body"]["ChestRewards"].Select(r => (ChestRewardClaimType)(int)r["ClaimType"]));

            // The next chest (the last 50 points) is rerolled up to the title data's count (2), then no more.
            Engine.Run(120);
            Tap("OpenChest");
            for (int reroll = 1; reroll <= 2; reroll++)
            {
                Tap("RerollRewards", 200);
                Assert.Equal(reroll, chest.Reroll);
            }
            Engine.Run(200);
            Assert.False(GameHost.Tap("RerollRewards"));
            Assert.True(chest.Opened);
        }

        [Fact]
        public void TheChestOpenedIsTheHighestThePointsAffordAndGivesItemsOfItsRank()
        {
            BootReturningPlayerToKingdom();
            Saves.CurrentPlayerResources.ChestPoints = 400; // as a bigger treasury holds
            Tap("GoToChest");
            Tap("OpenChest");
            ChestData chest = Saves.CurrentChestData;
            Assert.Equal((3, 0), (chest.Rarity, Resource(ResourceType.ChestPoints))); // the 400-point chest
            Assert.All(chest.Rewards, r => Assert.Contains(r.Tier, new[] { 0, 3, 4 })); // tier 4 (interiors' highest is 3), or resources
            Assert.Contains(chest.Rewards, r => r.Tier > 0);
        }

        [Fact]
        public void TheChestButtonPulsesOnceEveryTwoSecondsWhileAChestCanBeOpened()
        {
            BootReturningPlayerToKingdom();
            GameHost.Set(GenericManager<VisualEffects>.Instance, "_pulsingMagnitude_1", 1f);
            Transform icon = GameObject.Find("ChestIcon").transform;
            Engine.Run(10);
            Assert.Equal(1f, icon.localScale.x); // no chest points: no pulse

            Resources.GiveResource(ResourceType.ChestPoints, 50, "Test", "Test");
            var pulseEnds = new System.Collections.Generic.List<int>();
            float scale = icon.localScale.x;
            for (int frame = 0; frame < 200; frame++)
            {
                Engine.Run(1);
                if (icon.localScale.x < scale)
                {
                    pulseEnds.Add(frame);
                }
                scale = icon.localScale.x;
            }
            Assert.Equal(new[] { 61, 61 }, pulseEnds.Zip(pulseEnds.Skip(1), (a, b) => b - a).Take(2)); // 2 s at 1/30 s a frame, and the frame that starts the next
        }

        [Fact]
        public void PlayerRedeemsACouponCodeAndGetsItsRewardsOneByOne()
        {
            BootReturningPlayerToKingdom();
            int gold = Resource(ResourceType.Gold);
            int chestPoints = Resource(ResourceType.ChestPoints);
            int gems = Resource(ResourceType.Gems);
            int cannons = Saves.CurrentInventoryData.Weapons.Where(w => w.WeaponType == TowerTopArmStatus.Cannon).Sum(w => w.Quantity);

            EnterCode("SC1 GIFT K1N");
            GenericRewardsPopup rewards = GenericManager<PopupManager>.Instance.GenericRewardsPopup;
            Assert.True(Engine.RunUntil(() => rewards.gameObject.activeSelf, 300), "rewards shown");
            var shown = new System.Collections.Generic.List<GenericRewardType>();
            while (rewards.gameObject.activeSelf)
            {
                shown.Add(rewards.GetComponentInChildren<GenericReward>().Type);
                Tap("LoadReward");
            }

            Assert.Equal(new[] { GenericRewardType.Gold, GenericRewardType.Gems, GenericRewardType.Chest, GenericRewardType.Weapon, GenericRewardType.Avatar }, shown);
            Assert.Equal(gold + 250, Resource(ResourceType.Gold));
            Assert.Equal(chestPoints + 100, Resource(ResourceType.ChestPoints));
            Assert.Equal(cannons + 2, Saves.CurrentInventoryData.Weapons.Where(w => w.WeaponType == TowerTopArmStatus.Cannon).Sum(w => w.Quantity));
            Assert.Contains(AvatarType.YoungKing1, GenericManager<PlayerManager>.Instance.PlayerData.OwnedAvatars);
            Assert.Equal(gems + 100, Resource(ResourceType.Gems)); // granted by the server

            // A code that doesn't exist, and one already redeemed: the game's messages.
            ErrorMessagePopup error = GenericManager<PopupManager>.Instance.ErrorMessagePopup;
            string Message() => ((TextMeshProUGUI)GameHost.Get(error, "_displayMessage")).text;
            EnterCode("zzz-zzzz-zzz");
            Assert.True(Engine.RunUntil(() => error.gameObject.activeSelf, 100));
            Assert.Equal(GenericManager<TranslationService>.Instance.Get(LocalizationKey.RedeemCodeValidationInvalid), Message());
            Assert.True(GameHost.Type("RedeemCodeInput", "sc1-gift-k1n"));
            Tap("CheckCode");
            Assert.True(Engine.RunUntil(() => Message() == GenericManager<TranslationService>.Instance.Get(LocalizationKey.RedeemCodeValidationDuplicate), 100));
            Assert.Equal(gold + 250, Resource(ResourceType.Gold));
        }

        [Fact]
        public void CouponCodesAreNormalisedToTheirFormat()
        {
            Assert.Equal("sc1-gift-k1n", CouponManager.ValidateCouponFormat("SC1-GIFT-K1N"));
            Assert.Equal("sc1-gift-k1n", CouponManager.ValidateCouponFormat("sc1giftk1n"));
            Assert.Equal("sc1-gift-k1n", CouponManager.ValidateCouponFormat("sc1 gift k1n"));
            Assert.Equal("short", CouponManager.ValidateCouponFormat("SHORT"));
            Assert.False(CouponManager.CouponIsValid("short"));
        }

        [Fact]
        public void PlayerWhoGainsEnoughExperienceLevelsUpAndGetsTheLevelsRewards()
        {
            BootReturningPlayerToKingdom();
            PlayerData player = GenericManager<PlayerManager>.Instance.PlayerData;
            Assert.Equal(1, player.PlayerLevel);
            int gold = Resource(ResourceType.Gold);
            int chestPoints = Resource(ResourceType.ChestPoints);
            LevelUpPopup popup = GenericManager<PopupManager>.Instance.LevelUpPopup;

            Resources.GiveResource(ResourceType.Experience, Resources.RequiredExperienceForNextLevel(1) + 5, "Test", "Test");
            Assert.True(Engine.RunUntil(() => popup.gameObject.activeSelf, 60), "level-up shown");

            Assert.Equal(2, player.PlayerLevel);
            Assert.Equal(5, Resource(ResourceType.Experience));
            GameHost.Assets.Get<LevelUpRewards>("LevelUpRewards").GetRewards(2, out LevelUpRewards.Rewards rewards);
            Assert.Equal(gold + rewards.Gold, Resource(ResourceType.Gold));
            Assert.Equal(chestPoints + rewards.Chest, Resource(ResourceType.ChestPoints));
            Assert.Equal(Resources.GetMaxSpiritPoints(), Resource(ResourceType.SpiritPoints)); // Bread.Refill is on in the title data
            Tap("ClosePopup");
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void FeaturesComeFromTheTitleDataAndFallBackToTheBackupWhereItLacksThem()
        {
            BootReturningPlayerToKingdom();

            // In the title data (values other than the backup's).
            Assert.Equal(2, Features.GetChestRerollCount());
            Assert.Equal(RewardUnlockType.HC_OR_VIDEO, Features.GetChestRewardUnlockType());
            Assert.True(Features.ShouldForceOnline(AlwaysOnlineLocation.Store));
            BattleInterstitialFeatureData nextBattle = Features.GetFeatureDefinition(InterstitialAdSource.NextBattle);
            Assert.Equal((FeatureDataSource.Global, 2, 60), (nextBattle.DataSource, nextBattle.BattleInterval, nextBattle.MinimumIntervalSeconds));
            Assert.Equal(1, Features.GetGauntletContinueCount());
            Assert.True(Features.GetBreadRefill() && Features.GetSkipStory() && Features.GetExtraFarmJob() && Features.GetBoostedBattleRewardedAdFeatureData().Active);

            // Not in it: the backup features.
            Assert.Equal((FeatureDataSource.Backup, 35), (Features.GetBreadRewardedAdFeatureData().DataSource, Features.GetBreadRewardedAdFeature()));
            BattleInterstitialFeatureData returnToKingdom = Features.GetFeatureDefinition(InterstitialAdSource.ReturnToKingdom);
            Assert.Equal((FeatureDataSource.Backup, false), (returnToKingdom.DataSource, returnToKingdom.ShowAds));
            Assert.Equal((FeatureDataSource.Backup, 4), (Features.GetReviewRequestFeature().DataSource, Features.GetReviewRequestFeature().MinimumLevelToShow));
            Assert.Empty(Features.GetStoreProductFeatures());

            // The chest view shows both unlocks (HC_OR_VIDEO) on a locked slot, and the reroll count.
            Resources.GiveResource(ResourceType.ChestPoints, 50, "Test", "Test");
            Tap("GoToChest");
            Tap("OpenChest");
            Tap("SlotClick0", 200);
            Assert.True(GameHost.Tap("PlayAdOnChestRewardSlot1") && GameHost.Tap("HardCurrencySpendingComponent1"));
        }

        [Fact]
        public void TheGoldOfferIsRerolledByARewardedAdOncePerOffer()
        {
            string data = BootReturningPlayerToKingdom();
            ProductManager products = GenericManager<ProductManager>.Instance;
            bool RerollShown() => Object.FindObjectsOfType<GameObject>().Any(o => o.name == "OnButtonClicked_PlayAdOnGoldOffer");
            void OpenStore()
            {
                Tap("GoToStore");
                Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Store, 300), "in the store");
                Engine.Run(5);
            }
            try
            {
                TimeManager.CheatedHours = 13; // the offer of 12 h expires and a new one rolls, rerollable once
                OpenStore();
                SoftCurrencyProductOffer offer = products.CurrentSoftCurrencyProductOffer;
                Tap("OnButtonClicked_PlayAdOnGoldOffer");
                Engine.Run(5);
                Assert.True(products.CurrentSoftCurrencyProductOffer.StartTime > offer.StartTime, "a new offer");
                Assert.False(RerollShown());

                // The player comes back later: the rerolled offer is not rerolled again.
                Engine.SetApplicationFocus(false);
                BootToKingdom(data);
                OpenStore();
                Assert.False(RerollShown());
            }
            finally
            {
                TimeManager.CheatedHours = 0;
            }
        }

        [Fact]
        public void InterstitialsFollowTheBattleIntervalAndTheMinimumTimeBetweenAds()
        {
            BootReturningPlayerToKingdom();
            AdManager ads = GenericManager<AdManager>.Instance;
            int shown = 0;
            ads.AdvertisementService.AdShowStartSuccess += ad => shown += ad.Type == AdvertisementType.Interstitial ? 1 : 0;
            int closed = 0;

            int Attempt(InterstitialAdSource source)
            {
                ads.AttemptToShowInterstitial(source, () => closed++);
                Engine.Run(3);
                return shown;
            }

            Assert.Equal(0, Attempt(InterstitialAdSource.NextBattle)); // 1 battle without an ad, interval 2
            Assert.Equal(1, Attempt(InterstitialAdSource.NextBattle));
            Assert.Equal(1, Attempt(InterstitialAdSource.NextBattle)); // 1 battle since the last ad
            Assert.Equal(1, Attempt(InterstitialAdSource.NextBattle)); // 2 battles, but within 60 s of the last ad
            Assert.Equal(1, Attempt(InterstitialAdSource.ReturnToKingdom)); // the backup: no ads there
            Assert.Equal(5, closed); // the game goes on after each, ad or not
        }

        private static RewardItemBase Reward(ChestRewardType type, int tier)
        {
            RewardItemBase reward = type == ChestRewardType.MainQuestFragment ? ScriptableObject.CreateInstance<FragmentReward>() : ScriptableObject.CreateInstance<ResourceReward>();
            reward.RewardType = type;
            reward.Tier = tier;
            return reward;
        }

        private static LootTable Table(LootTableSamplingStrategy strategy, params (int Weight, RewardItemBase Reward)[] items)
        {
            LootTable table = ScriptableObject.CreateInstance<ChestLootTable>();
            GameHost.Set(table, "_items", items.Select(i => new LootTableItem { Weight = i.Weight, RewardItem = i.Reward }).ToList());
            GameHost.Set(table, "_childLootTables", new System.Collections.Generic.List<LootTable>());
            GameHost.Set(table, "_samplingStrategy", strategy);
            return table;
        }

        [Fact]
        public void ChestLootIsDrawnByWeightWithoutRepeatsWhereTheTableSaysSoAndFragmentsOnlyWhenAQuestWantsThem()
        {
            BootReturningPlayerToKingdom(); // the QuestManager: no open quest wants fragments
            Assert.False(GenericManager<QuestManager>.Instance.ShouldDropFragmentsFromChest());
            RewardItemBase gold = Reward(ChestRewardType.ResourceGold, 0), scrap = Reward(ChestRewardType.ResourceExperience, 0);
            RewardItemBase never = Reward(ChestRewardType.ResourceSpiritPoints, 0), fragment = Reward(ChestRewardType.MainQuestFragment, 0);

            for (int draw = 0; draw < 50; draw++)
            {
                var unique = Table(LootTableSamplingStrategy.Unique, (5, gold), (5, scrap), (0, never), (100, fragment)).GetRewards(3);
                Assert.Equal(2, unique.Count); // no repeats, the weight-0 item and the fragment are never drawn
                Assert.Equal(2, unique.Distinct().Count());

                var withoutReplacement = Table(LootTableSamplingStrategy.WithoutReplacement, (1, gold), (2, scrap)).GetRewards(3);
                Assert.Equal((1, 2), (withoutReplacement.Count(r => r == gold), withoutReplacement.Count(r => r == scrap)));

                Assert.Equal(3, Table(LootTableSamplingStrategy.WithReplacement, (1, gold)).GetRewards(3).Count(r => r == gold));
            }

            // Without a QuestManager (no quests known), fragments are drawn.
            GenericManager<QuestManager>.Instance = null;
            Assert.Equal(new[] { fragment }, Table(LootTableSamplingStrategy.Unique, (1, fragment), (0, never)).GetRewards(1));
        }
    }
}
