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
            string data = Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());
            BootTests.BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            string state = Path.Combine(data, "playfab-state.json");
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(state));
            foreach (string item in ownedItems)
            {
                ((Newtonsoft.Json.Linq.JArray)json["Accounts"].First.First["Inventory"]).Add(new Newtonsoft.Json.Linq.JObject { ["ItemId"] = item, ["ItemInstanceId"] = item });
            }
            File.WriteAllText(state, json.ToString());
            TimeManager.CheatedHours = 0;
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom && Products.Initialized, 3000), "reached the Kingdom");
        }

        private static void Press(string button) => Assert.True(Engine.RunUntil(() => GameHost.Tap(button), 300), button + " shown");

        private static void OpenStore()
        {
            Press("GoToStore");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Store, 300), "in the store");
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

            Press("BackToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 300), "back in the Kingdom");
        }
    }
}
