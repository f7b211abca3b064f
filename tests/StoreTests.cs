using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using Object = UnityEngine.Object;

namespace SiegeCastles.Tests
{
    /// <summary>The store, through the host: a returning player in the Kingdom opens the store with its button.</summary>
    public class StoreTests
    {
        private static ProductManager Products => GenericManager<ProductManager>.Instance;

        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        private static int Gold => GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold;

        private static int Gems => GenericManager<PlayFabManager>.Instance.GetVirtualCurrencyBalance("HC");

        private static int Items => GenericManager<InventoryManager>.Instance.GetTotalItemCount();

        /// <summary>
        /// A new player ends the first-time experience, leaves, and comes back to the Kingdom with the store initialised;
        /// ownedItems are in the player's PlayFab inventory (bought before, e.g. on another device).
        /// </summary>
        private static void BootReturningPlayerToKingdom(params string[] ownedItems)
        {
            TimeManager.CheatedHours = 0;
            BootTests.BootReturningPlayerToKingdom(whileAway: state =>
            {
                foreach (string item in ownedItems)
                {
                    ((Newtonsoft.Json.Linq.JArray)state["Accounts"].First.First["Inventory"]).Add(new Newtonsoft.Json.Linq.JObject { ["ItemId"] = item, ["ItemInstanceId"] = item });
                }
            });
            Assert.True(Engine.RunUntil(() => Products.Initialized, 3000), "the store initialised");
        }

        private static void Press(string button)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), 300), button + " shown");
        }

        private static void OpenStore()
        {
            Press("GoToStore");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Store, 300), "in the store");
            Engine.Run(2);
        }

        private static string Text(string view, string text) =>
            Object.FindObjectsOfType<TextMeshProUGUI>(true).First(t => t.name == text && t.transform.parent.name == view).text;

        private static bool Shown(string name) => Object.FindObjectsOfType<GameObject>().Any(o => o.name == name);

        /// <summary>Buys through billing: paid only when the test says so.</summary>
        private static void BuyFromBilling(string button, string storeSpecificId, bool paid)
        {
            if (paid)
            {
                BillingStandIn.SetNextPurchasePaid(storeSpecificId);
            }
            Press(button);
            Assert.True(Engine.RunUntil(() => !Products.UserInitiatedPurchaseInProgress, 100));
            Engine.Run(30);
        }

        [Fact]
        public void StoreScreenListsProductsWithPricesAndOwnedAndLeadsBackToTheKingdom()
        {
            BootReturningPlayerToKingdom("sc_avatar_hooded_queen_1");

            OpenStore();

            Assert.Equal("$0.01", Text("Product_HardCurrencyPackSmall1", "ProductPrice"));
            Assert.Equal("100", Text("Product_HardCurrencyPackSmall1", "Quantity"));
            Assert.Equal("$0.01", Text("Bundle_StarterBundle1", "ProductPrice"));
            Assert.Equal($"{Products.CurrentSoftCurrencyProductOffer.SoftCurrencyCost}<sprite=30>", Text("SoftCurrencyOffer", "ProductPrice"));
            Assert.Equal("<sprite=30> 100", Text("Pressed_WoodT1", "ButtonText"));
            Assert.Equal("<sprite=31> 20", Text("Pressed_WoodBlock5", "ButtonText"));
            Assert.Equal("<sprite=31> 50", Text("Pressed_Class1", "ButtonText"));
            Assert.Equal("Owned", Text("Pressed_AvatarHoodedQueen1", "ButtonText"));
            Assert.Equal(2, Enumerable.Range(1, 4).Count(banner => Shown("GemItem_DecorationBanner" + banner))); // two decorations a day

            Press("BackToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 300), "back in the Kingdom");
        }

        [Fact]
        public void RealMoneyPurchasesPaidByTheTestGrantGemsAndBundlesAndTheChainMovesOn()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            int gems = Gems;
            int items = Items;

            BuyFromBilling("OnButtonClicked_HardCurrencyPackSmall1", "sc_hc_pack_small_1", paid: true);
            Assert.True(Engine.RunUntil(() => Gems == gems + 100, 300), "gem pack granted");

            BuyFromBilling("OnButtonClicked_StarterBundle1", "sc_bundle_starter_1", paid: true);
            Assert.True(Engine.RunUntil(() => Gems == gems + 400, 300), "bundle gems granted");
            Assert.Equal(items + 3, Items);
            Assert.True(Products.StoreData.ProductHasExpired("StarterBundle1"));
            Assert.True(Engine.RunUntil(() => Products.StoreData.ActiveBundleExists("FollowUpBundle1"), 100), "next bundle in the chain");

            Press("BackToKingdom");
            OpenStore();
            BuyFromBilling("OnButtonClicked_FollowUpBundle1", "sc_bundle_follow_up_1", paid: true);
            Assert.True(Engine.RunUntil(() => Player.CurrentIslandTheme == IslandTheme.Winter, 300), "bundle theme granted and applied");
            Assert.Contains(IslandTheme.Winter, Player.OwnedIslandThemes);
            Assert.True(GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases);
        }

        [Fact]
        public void PurchaseChecksGrantNothingUnpaidGrantAPaidOneAndRefuseAForeignReceipt()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            int gems = Gems;

            BuyFromBilling("OnButtonClicked_HardCurrencyPackSmall1", "sc_hc_pack_small_1", paid: false);
            Assert.Equal(gems, Gems);
            Assert.False(Products.StoreData.HasPurchases);

            BuyFromBilling("OnButtonClicked_AvatarHalloween1", "sc_avatar_halloween_1", paid: true);
            Assert.True(Engine.RunUntil(() => Player.OwnedAvatars.Contains(AvatarType.Halloween1), 300), "paid avatar granted");
            Assert.Equal("Owned", Text("Product_AvatarHalloween1", "ProductPrice"));

            // A receipt in the stand-in store's form that it never issued: the local check refuses it.
            Product product = Products.GetAvailableProduct("sc_hc_pack_small_1");
            typeof(Product).GetProperty("receipt").SetValue(product,
                "{\"Store\":\"StandInBilling\",\"TransactionID\":\"SIB.forged\",\"Payload\":\"{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"AAAA\\\"}\"}");
            var purchase = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
            Assert.Equal(PurchaseProcessingResult.Complete, Products.ProcessPurchase(purchase));
            Engine.Run(30);
            Assert.Equal(gems, Gems);

            // Bought again while owned: the store refuses the duplicate and uses up the paid flag, so the next player
            // on this machine doesn't get the avatar unpaid.
            BillingStandIn.SetNextPurchasePaid("sc_avatar_halloween_1");
            Products.Purchase(Products.PurchaseHandler.GetStoreProductByIdOrDefault("AvatarHalloween1"));
            Engine.Run(30);
            BootReturningPlayerToKingdom();
            OpenStore();
            BuyFromBilling("OnButtonClicked_AvatarHalloween1", "sc_avatar_halloween_1", paid: false);
            Assert.DoesNotContain(AvatarType.Halloween1, Player.OwnedAvatars);
        }

        [Fact]
        public void GoldOfferAndGoldItemsAreBoughtWithGoldAndTheOfferRollsAgainWhenItExpires()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            SoftCurrencyProductOffer offer = Products.CurrentSoftCurrencyProductOffer;
            int gold = Gold;
            int items = Items;
            Assert.NotEqual("", Text("SoftCurrencyOffer", "RemainingTime"));

            Press("OnButtonClicked_SoftCurrencyOffer");
            Press("Confirm");
            Assert.Equal(gold - offer.SoftCurrencyCost, Gold);
            Assert.Equal(items + 1, Items);
            Assert.True(Products.CurrentSoftCurrencyProductOffer.HasBeenPurchased);
            Assert.False(Shown("OnButtonClicked_SoftCurrencyOffer"));

            try
            {
                TimeManager.CheatedHours = 13;
                Engine.Run(5);
                Assert.False(Products.CurrentSoftCurrencyProductOffer.HasBeenPurchased);
                Assert.True(Products.CurrentSoftCurrencyProductOffer.StartTime > offer.StartTime);
                Assert.True(Shown("OnButtonClicked_SoftCurrencyOffer"));
            }
            finally
            {
                TimeManager.CheatedHours = 0;
            }

            Press("Pressed_WoodT1");
            Press("Confirm");
            Assert.Equal(gold - offer.SoftCurrencyCost - 100, Gold);
            Assert.Equal(items + 2, Items);

            GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold = 50;
            Press("Pressed_IronT1");
            Engine.Run(2);
            Assert.False(Shown("PaymentConfirmationPopup"));
            Assert.Equal("Not Enough Soft Currency", GenericManager<PopupManager>.Instance.ErrorMessagePopup.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(items + 2, Items);
        }

        [Fact]
        public void GemPurchaseSubtractsThroughPlayFabThenGrantsAndShowsAUniqueItemOwned()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            int gems = Gems;

            Press("Pressed_AvatarHoodedQueen1");
            Press("Confirm");
            Assert.True(Engine.RunUntil(() => Player.OwnedAvatars.Contains(AvatarType.HoodedQueen1), 100), "avatar granted");
            Assert.Equal(gems - 30, Gems);
            Assert.Equal("Owned", Text("Pressed_AvatarHoodedQueen1", "ButtonText"));
            Assert.False(GameHost.Tap("Pressed_AvatarHoodedQueen1"));
            Press("BackToKingdom");
            OpenStore();
            Assert.Equal("Owned", Text("Pressed_AvatarHoodedQueen1", "ButtonText")); // PlayFab's inventory holds it

            Press("Pressed_IslandAutumnTheme");
            Engine.Run(5);
            Assert.False(Shown("PaymentConfirmationPopup"));
            Assert.Equal("Not Enough Hard Currency", GenericManager<PopupManager>.Instance.ErrorMessagePopup.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.DoesNotContain(IslandTheme.Autumn, Player.OwnedIslandThemes);
        }

        [Fact]
        public void GemItemIsNotGrantedWhenPlayFabRefusesTheSubtraction()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            int items = Items;

            Press("Pressed_WoodBlock5");
            Press("Confirm");
            // Meanwhile the gems are spent elsewhere (another device): PlayFab refuses the game's subtraction.
            PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = "HC", Amount = Gems }, _ => { }, _ => { });
            Engine.Run(60);

            Assert.Equal(items, Items);
            Assert.Equal("Could Not Complete Purchase", GenericManager<PopupManager>.Instance.ErrorMessagePopup.GetComponentInChildren<TextMeshProUGUI>().text);
        }

        [Fact]
        public void TimedBundleIsOfferedInTheKingdomWithItsCountdownAndLeavesWhenItExpires()
        {
            BootReturningPlayerToKingdom();

            Assert.True(Engine.RunUntil(() => Shown("BundleOfferPopup"), 100), "offer popup opened");
            Engine.Run(2);
            BundleOfferPopup popup = GenericManager<PopupManager>.Instance.BundleOfferPopup;
            Assert.Equal("StarterBundle1", popup.StoreProduct.GetId());
            Assert.EndsWith("<sprite=38>", Text("BundleOfferPopup", "RemainingTime"));

            try
            {
                TimeManager.CheatedHours = 49;
                Assert.True(Engine.RunUntil(() => !Shown("BundleOfferPopup"), 100), "expired offer closed");
                Assert.True(Products.StoreData.ProductHasExpired("StarterBundle1"));
                Assert.False(Products.StoreData.ActiveBundleExists("StarterBundle1"));
                Assert.True(Engine.RunUntil(() => Products.StoreData.ActiveBundleExists("FollowUpBundle1"), 100), "next bundle started");
            }
            finally
            {
                TimeManager.CheatedHours = 0;
            }
        }

        [Fact]
        public void BundleStartsOnlyOnceTheTutorialLevelMatchesFirstLoginDelayAndChainOrderAllow()
        {
            BootReturningPlayerToKingdom();
            StoreData store = Products.StoreData;
            var bundle = new StoreProduct
            {
                StaticId = IAPProduct.FollowUpBundle2, ProductType = ProductType.Consumable, Duration = "01:00:00", TimeFromFirstLoginToOffer = "00:00:00",
                NextBundleInterval = "00:00:00", MinimumClientVersion = "0.0.0", BundleActive = true, BundleOrderNumber = 2,
            };
            bool Starts()
            {
                Products.ResolveProductState(bundle);
                return store.ActiveBundleExists("FollowUpBundle2");
            }

            Assert.False(Starts()); // StarterBundle1, first in the chain, has not expired
            store.MakeProductExpired(store.GetStoreProduct("StarterBundle1"));
            Player.ActivateFirstTutorial = 1;
            Assert.False(Starts());
            Player.ActivateFirstTutorial = 0;
            bundle.LevelUntilOffer = Player.PlayerLevel + 1;
            Assert.False(Starts());
            bundle.LevelUntilOffer = 0;
            bundle.MatchesPlayedUntilOffer = Player.MatchesPlayed + 1;
            Assert.False(Starts());
            bundle.MatchesPlayedUntilOffer = 0;
            bundle.TimeFromFirstLoginToOffer = "1000:00:00";
            Assert.False(Starts());
            bundle.TimeFromFirstLoginToOffer = "00:00:00";
            Assert.True(Starts());
        }

        [Fact]
        public void ChestBoughtWithGemsGrantsThreeRewardsAndTheAdChestOfferWaitsForItsAdsAndCooldown()
        {
            BootReturningPlayerToKingdom();
            OpenStore();
            int gems = Gems;
            Chest chest = ChestViewManager.Instance.Chest;

            Press("Pressed_Class1");
            Press("Confirm");
            Assert.True(Engine.RunUntil(() => chest.IsPurchased, 100), "chest bought");
            Assert.Equal(gems - 50, Gems);
            Assert.All(chest.RewardSlots, slot => Assert.NotEqual("", slot._rewardNameText.GetComponent<TextMeshProUGUI>().text));

            StoreData store = GenericManager<SaveLoadManager>.Instance.CurrentStoreData;
            Assert.False(GameHost.Tap("Purchase")); // no ads watched yet
            store.ChestOfferViewedAds = Constants.Reference.AdsPerChestOffer;
            Engine.Run(2);
            Press("Purchase");
            Assert.Equal(0, store.ChestOfferViewedAds);
            Assert.False(Shown("Purchase")); // cooling down
            try
            {
                TimeManager.CheatedHours = Constants.Reference.ChestOfferCooldown + 1;
                Engine.Run(2);
                Assert.True(Shown("Purchase"));
                Assert.False(GameHost.Tap("Purchase"));
            }
            finally
            {
                TimeManager.CheatedHours = 0;
            }
        }
    }
}
