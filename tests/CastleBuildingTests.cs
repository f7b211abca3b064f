using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>Castle building mode and the inventory, through the host: a returning player taps the castle button in the Kingdom.</summary>
    public class CastleBuildingTests
    {
        private static InventoryManager Inventory => GenericManager<InventoryManager>.Instance;
        private static CastleBuildManager Builder => GenericManager<CastleBuildManager>.Instance;
        private static InventoryController Panel => InventoryController.InvController;

        /// <summary>A returning player taps the castle button and waits for the building mode.</summary>
        private static string EnterBuilding(System.Action inTheKingdom = null)
        {
            string data = BootReturningPlayerToKingdom();
            inTheKingdom?.Invoke();
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap("CastleButtonPressed"), 300), "castle button");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Building && !GenericManager<TransitionManager>.Instance.InTransition, 600), "building mode");
            Engine.Run(2);
            return data;
        }

        private static void Tap(string button)
        {
            Assert.True(GameHost.Tap(button), button);
            Engine.Run(2);
        }

        private static InventoryCellController Cell(string itemName) =>
            Panel.UICells.First(cell => HostName.ItemName(cell.ItemData) == itemName);

        private static CastleGridCell GridCell(int y, int x) => Builder.Castle.GridCells.First(cell => cell._Ypos == y && cell._Xpos == x);

        /// <summary>The item's tab, then a drag from the item's cell onto the grid cell (host line `drag Item_… Cell_Y_X`).</summary>
        private static void Place(string itemName, int y, int x)
        {
            Tap($"TabPressed({(int)Cell(itemName).ItemData.ItemType})");
            Engine.Run(1); // the cells of the tab shown are named on their first frame
            Assert.True(GameHost.Drag("Item_" + itemName, $"Cell_{y}_{x}"), "drag " + itemName);
            Assert.True(Engine.RunUntil(() => !Pointer.Busy, 20));
            Engine.Run(1);
        }

        private static void Press(string name)
        {
            Assert.True(GameHost.Press(name), "press " + name);
            Assert.True(Engine.RunUntil(() => !Pointer.Busy, 20));
            Engine.Run(1);
        }

        /// <summary>The item's tab, then the pointer down and up on its cell.</summary>
        private static void Select(string itemName)
        {
            Tap($"TabPressed({(int)Cell(itemName).ItemData.ItemType})");
            Cell(itemName).PointerDown();
        }

        private static int Free(string itemName)
        {
            InventoryCellController cell = Cell(itemName);
            return cell.ItemData.Quantity - cell.UsedCount;
        }

        [Fact]
        public void CastleButtonEntersBuildingModeWithTheGridAndTheInventory()
        {
            EnterBuilding();

            Assert.Equal(Castle.Width * Castle.Height, Builder.Castle.GridCells.Count);
            Assert.True(Panel.isActiveAndEnabled, "inventory panel shown");
            // The starting inventory: 4 wood blocks, 3 of them in the first castle; one catapult, on its tower top.
            Assert.Equal("x1", Cell("WoodT1").GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == "Quantity").text);
            Assert.Equal(0, Free("CatapultT1"));
            Assert.NotNull(GameObject.Find("Cell_0_0"));
            Assert.NotNull(GameObject.Find("Item_WoodT1"));
        }

        private static RoomData Room(int y, int x) => Builder.Castle.GetRoomData(y, x);

        private static CastleData SavedBlueprint(string data, int slot)
        {
            var save = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(Path.Combine(data, "SaveData")));
            return JsonConvert.DeserializeObject<PlayerCastles>(save["PLAYER_CASTLES"]).PlayerCastlesData[slot];
        }

        [Fact]
        public void PlacedRoomIsSavedAndPostedWhenThePlayerGoesBackToTheKingdom()
        {
            string data = EnterBuilding();

            Place("WoodT1", 0, 0);
            Assert.Equal(RoomBlockType.RoomBlock, Room(0, 0).RoomBlockType);
            Assert.Equal(0, Free("WoodT1"));
            Press("GoToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 600), "back in the Kingdom");
            Engine.Run(60);

            Assert.Contains(SavedBlueprint(data, 0).SavedCastleRooms, room => room.Y == 0 && room.X == 0 && room.RoomBlockType == RoomBlockType.RoomBlock);
            string posted = (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(PlayFab.PlayFabStandInServer.StateFilePath))
                .SelectToken("Matchmaking.Players." + GenericManager<PlayFabManager>.Instance.PlayFabId + ".CastleJson");
            Assert.Contains(JsonConvert.DeserializeObject<CastleData>(posted).SavedCastleRooms, room => room.Y == 0 && room.X == 0);
        }

        private static bool AnyBuildable() => Builder.Castle.GridCells.Any(cell => cell.Status == GridStatus.Buildable);

        [Fact]
        public void PlacementFollowsTheGridRulesAndRefusesWhatTheRulesForbid()
        {
            EnterBuilding();
            Inventory.AddRoomBlock(1, BlockMaterial.CrystalT5);   // rewards: a block worth more power than the castle may hold,
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Ballista); // and a ballista

            // A room block goes on the bottom row or beside or above a room; never in the air, never on the top row.
            Select("WoodT1");
            Assert.Equal(GridStatus.Buildable, GridCell(0, 0).Status);
            Assert.Equal(GridStatus.Buildable, GridCell(1, 1).Status);
            Assert.Equal(GridStatus.Empty, GridCell(2, 0).Status);
            Assert.Equal(GridStatus.Blocked, GridCell(Castle.Height - 1, 0).Status);
            GridCell(2, 0).OnActivate();
            Assert.Equal(RoomBlockType.Empty, Room(2, 0).RoomBlockType);

            // Over the castle's power limit: nowhere.
            Select("CrystalT5");
            Assert.False(AnyBuildable());
            GridCell(0, 0).OnActivate();
            Assert.Equal(RoomBlockType.Empty, Room(0, 0).RoomBlockType);

            // A weapon goes only on a tower top, once per free copy.
            Select("BallistaT1");
            Assert.Equal(GridStatus.Empty, GridCell(0, 1).Status);
            Place("BallistaT1", 1, 1);
            Assert.Equal(TowerTopArmStatus.Ballista, Room(1, 1).ArmStatus);
            Assert.Equal(0, Free("BallistaT1"));
            Place("BallistaT1", 1, 3);
            Assert.Equal(TowerTopArmStatus.NotArmed, Room(1, 3).ArmStatus);

            // The last free wood block, then none is left to place.
            Place("WoodT1", 0, 0);
            Assert.Equal(RoomBlockType.RoomBlock, Room(0, 0).RoomBlockType);
            Place("WoodT1", 0, 4);
            Assert.Equal(RoomBlockType.Empty, Room(0, 4).RoomBlockType);
        }

        [Fact]
        public void DemolishRemovesDecorationInteriorOrWeaponThenTheRoomButNeverTheKingsRoom()
        {
            EnterBuilding();
            Inventory.AddInterior(1, 1, RoomInterior.Footmen);
            Place("FootmenT1", 0, 2); // not in the King's room
            Assert.Equal(RoomInterior.KingsRoom, Room(0, 2).RoomInterior);
            Place("FootmenT1", 0, 3);
            Assert.Equal(RoomInterior.Footmen, Room(0, 3).RoomInterior);
            Inventory.AddDecoration(1, 1, Decoration.BannerAlpha);
            Place("BannerAlphaT1", 0, 3);
            Assert.Equal(Decoration.BannerAlpha, Room(0, 3).Decoration);
            Tap("DemolishButtonPressed");

            Press("Cell_1_2");
            Assert.Equal(RoomBlockType.TowerTop, Room(1, 2).RoomBlockType);
            Assert.Equal(TowerTopArmStatus.NotArmed, Room(1, 2).ArmStatus);
            Assert.Equal(1, Free("CatapultT1"));
            Press("Cell_0_3");
            Assert.Equal(Decoration.Empty, Room(0, 3).Decoration);
            Assert.Equal(RoomInterior.Footmen, Room(0, 3).RoomInterior);
            Press("Cell_0_3");
            Assert.Equal(RoomInterior.Empty, Room(0, 3).RoomInterior);
            Assert.Equal(RoomBlockType.RoomBlock, Room(0, 3).RoomBlockType);
            Press("Cell_0_3");
            Assert.Equal(RoomBlockType.Empty, Room(0, 3).RoomBlockType);
            Assert.Equal(2, Free("WoodT1"));
            Press("Cell_0_2");
            Assert.Equal(RoomInterior.KingsRoom, Room(0, 2).RoomInterior);
        }

        [Fact]
        public void MergeButtonJoinsAndSplitsNeighbouringRooms()
        {
            EnterBuilding();
            Inventory.AddRoomBlock(1, BlockMaterial.WoodT1);
            Place("WoodT1", 1, 1);
            Place("WoodT1", 1, 2);
            Tap("TabPressed(0)"); // nothing selected: the merge buttons show between rooms above the bottom row
            MergeButton bottom = ((CastleRoom)Room(0, 1).Room).GetComponentInChildren<MergeButton>(true);
            MergeButton left = ((CastleRoom)Room(1, 1).Room).GetComponentInChildren<MergeButton>(true);
            Assert.False(bottom.gameObject.activeSelf);
            Assert.True(left.gameObject.activeSelf);

            Assert.True(Room(1, 1).JoinedToRight); // a new room joins its neighbours

            Press("MergeButton");
            Assert.False(Room(1, 1).JoinedToRight);
            Assert.False(Room(1, 2).JoinedToLeft);
            Press("MergeButton");
            Assert.True(Room(1, 1).JoinedToRight);
            Assert.True(Room(1, 2).JoinedToLeft);
        }

        [Fact]
        public void SwitchingBlueprintSlotLoadsThatSlot()
        {
            EnterBuilding();
            Place("WoodT1", 0, 0);

            Press("LoadPlayerCastle(2)");
            Assert.Equal(1, GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint);
            Assert.Equal(RoomBlockType.Empty, Room(0, 0).RoomBlockType);
            Press("LoadPlayerCastle(1)");
            Assert.Equal(RoomBlockType.RoomBlock, Room(0, 0).RoomBlockType);
        }


        private static string Shown(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

        private static bool Shows(string name) => GameObject.Find(name) != null;

        private static string[] CellOrder(string group) =>
            GameObject.Find(group).transform.GetChild(0).Cast<Transform>().Where(cell => cell.gameObject.activeSelf).Select(cell => cell.name).ToArray();

        [Fact]
        public void InventoryPanelShowsEachTabSortsGroupsAndDescribesTheItems()
        {
            EnterBuilding();
            Inventory.AddWeapon(1, 2, TowerTopArmStatus.Catapult);
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Catapult, new[] { 0, 2, 0, 0, 0 }, "Bertha");

            Press("Item_WoodT1");
            Assert.Equal("Wood Room (Tier 1)", Shown("ItemName"));
            Assert.Equal("Wood room. Hit points 100, mass 10.", Shown("ItemDescription"));
            Tap("TabPressed(1)");
            Assert.True(Shows("InteriorsView") && !Shows("RoomBlocksView"));
            Tap("TabPressed(3)");
            Assert.True(Shows("DecorationsView") && !Shows("InteriorsView"));
            Tap("TabPressed(2)");
            Assert.True(Shows("WeaponsView") && !Shows("DecorationsView"));
            Press("Item_CatapultT1");
            Assert.Equal("Catapult. Cooldown 3.5s, damage x3, HP 100, projectile speed 25, projectile mass 1.", Shown("ItemDescription"));
            Press("Item_CatapultT1_02000_Bertha");
            Assert.Equal("Bertha", Shown("ItemName"));

            // Sorted by power, ascending (the defaults); the order button turns it to descending.
            Assert.Equal(new[] { "Item_CatapultT1", "Item_CatapultT1_02000_Bertha", "Item_CatapultT2" }, CellOrder("WeaponsCatapults"));
            Press("InventorySortingButton"); // sort type: power
            Press("InventoryOrdersButton");
            Assert.Equal(SortOrder.Descend, InventorySorting.GetSortOrder(SortType.Power));
            Assert.Equal(new[] { "Item_CatapultT2", "Item_CatapultT1_02000_Bertha", "Item_CatapultT1" }, CellOrder("WeaponsCatapults"));

            // Grouped by upgrades: only upgraded weapons show.
            Press("InventoryGroupButton");
            Assert.Equal(GroupType.Upgraded, InventoryGrouping.GroupType);
            Assert.Equal(new[] { "Item_CatapultT1_02000_Bertha" }, CellOrder("WeaponsCatapults"));

            // The orders tab selects the armed tower top and shows its weapon's orders.
            Tap("TabPressed(4)");
            Assert.True(Shows("WeaponSettingsView(Clone)"));
        }

        private static string ErrorShown()
        {
            ErrorMessagePopup popup = GenericManager<PopupManager>.Instance.ErrorMessagePopup;
            return popup.gameObject.activeSelf ? ((TextMeshProUGUI)GameHost.Get(popup, "_displayMessage")).text : null;
        }

        private static void BuildForge() => GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Forge].Tier = 1;

        [Fact]
        public void ForgeMergesThreeFreeBlocksIntoOneOfTheNextTier()
        {
            EnterBuilding();
            Inventory.AddRoomBlock(3, BlockMaterial.WoodT1); // 4 free
            Press("Item_WoodT1");
            Press("MergeButtonPressed");
            Assert.Equal("Castle Inventory Error No Forge", ErrorShown());

            BuildForge();
            Press("Item_WoodT1");
            Press("MergeButtonPressed");
            Assert.True(Shows("MergePopup"));
            Assert.True(GenericManager<StateManager>.Instance.MergeState);
            Tap("Merge");
            Assert.Equal(4, Cell("WoodT1").ItemData.Quantity); // 3 of the 7 merged
            Assert.Equal(1, Cell("WoodT2").ItemData.Quantity);
            Engine.Run(70); // the merge animation ends: Ready
            Assert.True(Panel.MergePopup.IsReady);
            Tap("Merge"); // claim
            Tap("Close");
            Assert.False(GenericManager<StateManager>.Instance.MergeState);

            Press("Item_WoodT1"); // 1 free
            Press("MergeButtonPressed");
            Assert.Equal("Castle Inventory Error Less Than 3", ErrorShown());
        }

        [Fact]
        public void MergingUpgradedWeaponsRefundsTheirUpgradesInScrap()
        {
            EnterBuilding();
            BuildForge();
            Inventory.AddWeapon(3, 1, TowerTopArmStatus.Ballista, new[] { 0, 2, 0, 0, 0 });
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Scrap, out int scrap);
            Tap("TabPressed(2)");
            Press("Item_BallistaT1_02000");
            Press("MergeButtonPressed");
            Tap("Merge");

            // Two Beast levels at base cost 100: 104 + 408 scrap; 80 % back for each of the three.
            Assert.True(GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Scrap, out int refunded));
            Assert.Equal(scrap + 3 * 410, refunded);
            Assert.Contains(Inventory.InventoryData.Weapons, weapon => weapon.WeaponType == TowerTopArmStatus.Ballista && weapon.Tier == 2 && !weapon.AnyUpgrade());
        }

        [Fact]
        public void WorkshopScrapsAFreeRoomBlockAfterConfirmation()
        {
            EnterBuilding();
            GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Workshop].Tier = 1;
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Scrap, out int scrap);
            Tap("TabPressed(0)");
            Press("Item_WoodT1");
            Tap("InventoryScrapButton");
            Tap("Confirm");
            Engine.Run(5);

            Assert.True(GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Scrap, out int scrapped));
            Assert.Equal(scrap + 1, scrapped); // WoodT1 releases 1
            Assert.Equal(3, Cell("WoodT1").ItemData.Quantity);
            Assert.False(Builder.IsDisabled);
        }

        private static int Stacks(TowerTopArmStatus type, int tier) => Inventory.InventoryData.Weapons.Count(weapon => weapon.WeaponType == type && weapon.Tier == tier);

        [Fact]
        public void ItemsStackByTypeTierUpgradesAndNameAndLeaveAtZero()
        {
            string data = BootReturningPlayerToKingdom(); // one plain tier-1 catapult

            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Catapult, new int[5], "");     // no upgrades, no name: the same stack
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Catapult, new[] { 0, 1, 0, 0, 0 }, "Bertha");
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Catapult, new[] { 0, 1, 0, 0, 0 }, "BERTHA"); // names compare without case
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Catapult, new[] { 0, 0, 1, 0, 0 }, "Bertha"); // other upgrades
            Inventory.AddWeapon(1, 2, TowerTopArmStatus.Catapult);
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Ballista);
            Assert.Equal(3, Stacks(TowerTopArmStatus.Catapult, 1));
            Assert.Equal(2, Inventory.InventoryData.Weapons.First(weapon => weapon.WeaponType == TowerTopArmStatus.Catapult && weapon.Name == null).Quantity);
            Assert.Equal(2, Inventory.InventoryData.Weapons.First(weapon => weapon.Name == "Bertha" && weapon.Upgrades[1] == 1).Quantity);
            Assert.Equal(1, Stacks(TowerTopArmStatus.Catapult, 2));
            Assert.Equal(1, Stacks(TowerTopArmStatus.Ballista, 1));

            Inventory.RemoveWeapon(2, new WeaponInventoryItem(2, 1, TowerTopArmStatus.Catapult, new[] { 0, 1, 0, 0, 0 }, "bertha"));
            Assert.Equal(2, Stacks(TowerTopArmStatus.Catapult, 1));
            var save = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(Path.Combine(data, "SaveData")));
            InventoryData saved = JsonConvert.DeserializeObject<InventoryData>(save["INVENTORY"]);
            Assert.Equal(4, saved.Weapons.Count);
        }

        [Fact]
        public void OrdersTabCyclesTheArmedTowersAndSetsTheirTargetPriorities()
        {
            string data = EnterBuilding();
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Ballista);
            Place("BallistaT1", 1, 1);
            Tap("TabPressed(0)");

            Tap("TabPressed(4)");
            CastleGridCell first = ItemVessel.ItemVesselRef.Item.GridCell;
            Tap("TabPressed(4)");
            CastleGridCell second = ItemVessel.ItemVesselRef.Item.GridCell;
            Assert.Equal(new[] { 1, 2 }, new[] { first._Xpos, second._Xpos }.OrderBy(x => x));
            Press("TroopsHigh");
            Press("KingIgnore");
            Press("GoToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 600), "back in the Kingdom");

            RoomData saved = SavedBlueprint(data, 0).SavedCastleRooms.First(room => room != null && room.Y == 1 && room.X == second._Xpos);
            Assert.Equal(WeaponTargetPriority.High, saved.WeaponPriorityData.First(order => order.WeaponTarget == WeaponTarget.Troops).WeaponTargetPriority);
            Assert.Equal(WeaponTargetPriority.Ignore, saved.WeaponPriorityData.First(order => order.WeaponTarget == WeaponTarget.King).WeaponTargetPriority);
        }

        [Fact]
        public void WorkshopUpgradesAWeaponByConsumingAnotherPayingGemsWhenScrapIsShort()
        {
            EnterBuilding(() => GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Workshop].Tier = 1);
            Inventory.AddWeapon(2, 1, TowerTopArmStatus.Catapult); // 3 catapults, 2 free
            Tap("WorkshopButtonPressed");
            Tap("WorkshopUpgrade.ShowPopup");
            Tap("Workshop_CatapultT1"); // upgrade a catapult: Beast, consuming the other free catapult
            Assert.Equal("-104", Shown("Price")); // level 1 at base cost 100: 100 + 2 × (1 + 1)
            Tap("WorkshopResults.ShowPopup");
            Assert.True(GameHost.Type("WeaponNameInput", "Bertha"));
            Tap("Confirm"); // no scrap: 104 scrap are paid as 35 gems
            Assert.True(Engine.RunUntil(() => GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.gameObject.activeSelf, 30));
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gems, out int gems);
            Tap("Confirm");
            Engine.Run(30);

            Assert.True(GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gems, out int paid));
            Assert.Equal(gems - 35, paid);
            WeaponInventoryItem upgraded = Inventory.InventoryData.Weapons.Single(weapon => weapon.Name == "Bertha");
            Assert.Equal(new[] { 0, 1, 0, 0, 0 }, upgraded.Upgrades);
            Assert.Equal(1, Inventory.InventoryData.Weapons.Single(weapon => weapon.Name == null).Quantity);
        }

        [Fact]
        public void ANamedWeaponMovedToAnotherTowerKeepsItsNameAndStaysUsed()
        {
            EnterBuilding();
            Inventory.AddWeapon(1, 1, TowerTopArmStatus.Ballista, new[] { 0, 0, 0, 1, 0 }, "Bertha");
            Place("BallistaT1_00010_Bertha", 1, 1);
            Assert.True(GameHost.Drag("Cell_1_1", "Cell_1_3"));
            Assert.True(Engine.RunUntil(() => !Pointer.Busy, 20));
            Engine.Run(1);

            Assert.Equal(TowerTopArmStatus.NotArmed, Room(1, 1).ArmStatus);
            Assert.Equal("Bertha", Room(1, 3).Name);
            Assert.Equal(0, Free("BallistaT1_00010_Bertha"));
        }

        [Fact]
        public void WorkshopPricesGrowWithTheLevelUpToTenAndMergesRefundEightyPercent()
        {
            // Level L at base cost B: round(B·L² + 2^L·((B/100)^L + 1)).
            Assert.Equal(104, UpgradeFormulas.GetScrapPrice(100, 1));
            Assert.Equal(408, UpgradeFormulas.GetScrapPrice(100, 2));
            Assert.Equal(916, UpgradeFormulas.GetScrapPrice(100, 3));
            Assert.Equal(206, UpgradeFormulas.GetScrapPrice(200, 1));
            Assert.Equal(204, UpgradeFormulas.GetScrapPrice(50, 2)); // B/100 in whole numbers: 0
            Assert.Equal(104 + 408 + 104, UpgradeFormulas.GetTotalPrice(100, new[] { 0, 2, 1, 0, 0 }));
            Assert.Equal(493, UpgradeFormulas.UpgradesToScrap(100, new[] { 0, 2, 1, 0, 0 }));
            // Scrap short by n costs ceil(n / 3) gems, at least 1.
            Assert.Equal(35, UpgradeFormulas.ScrapToGems(104));
            Assert.Equal(1, UpgradeFormulas.ScrapToGems(0));
            // Each archetype goes up to 10; a weapon with all four at 10 is locked in the workshop.
            Assert.False(new WeaponInventoryItem(1, 1, TowerTopArmStatus.Ballista, new[] { 0, 10, 10, 10, 10 }, null).CanUpgrade());
            Assert.True(new WeaponInventoryItem(1, 1, TowerTopArmStatus.Ballista, new[] { 0, 10, 10, 9, 10 }, null).CanUpgrade());
            // Each upgrade adds a fifth of the weapon's power.
            Assert.Equal(24, UpgradeFormulas.GetPowerScore(20, new[] { 0, 1, 0, 0, 0 }));
            Assert.Equal(36, UpgradeFormulas.GetPowerScore(20, new[] { 0, 2, 1, 1, 0 }));
        }

        [Fact]
        public void GarrisonOrdersSetTheTroopUsageSavedWithTheCastle()
        {
            string data = EnterBuilding();
            Inventory.AddInterior(1, 1, RoomInterior.Footmen);
            Place("FootmenT1", 0, 1);
            Tap("TabPressed(0)");
            Tap("TabPressed(4)"); // the garrison comes first
            Assert.True(Shows("InteriorsSettingsView(Clone)"));
            Assert.Equal(25, Room(0, 1).InteriorUsageData.InteriorUsage);
            Press("FootmenUsage200");
            Press("GoToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 600), "back in the Kingdom");

            RoomData saved = SavedBlueprint(data, 0).SavedCastleRooms.First(room => room != null && room.Y == 0 && room.X == 1);
            Assert.Equal(200, saved.InteriorUsageData.InteriorUsage);
        }
    }
}
