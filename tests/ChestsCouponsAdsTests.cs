using System;
using System.IO;
using System.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using Object = UnityEngine.Object;

namespace SiegeCastles.Tests
{
    /// <summary>Chests, coupon codes, rewarded ads and interstitials, feature toggles from title data, level-up rewards.</summary>
    public class ChestsCouponsAdsTests
    {
        private static ResourceManager Resources => GenericManager<ResourceManager>.Instance;
        private static SaveLoadManager Saves => GenericManager<SaveLoadManager>.Instance;
        private static FeatureManager Features => GenericManager<FeatureManager>.Instance;

        /// <summary>A player who has ended the first-time experience comes back and reaches the Kingdom.</summary>
        private static void BootReturningPlayerToKingdom()
        {
            string data = Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());
            BootTests.BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Kingdom" && GameHost.CurrentState == GameState.Kingdom, 3000), "reached the Kingdom");
        }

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
            Object.FindObjectsOfType<TMP_InputField>().Single(field => field.name == "RedeemCodeInput").text = code; // TODO GameHost.Type once on main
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
    }
}
