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

namespace SiegeCastles.Tests
{
    /// <summary>Castle building mode and the inventory, through the host: a returning player taps the castle button in the Kingdom.</summary>
    public class CastleBuildingTests
    {
        private static InventoryManager Inventory => GenericManager<InventoryManager>.Instance;
        private static CastleBuildManager Builder => GenericManager<CastleBuildManager>.Instance;
        private static InventoryController Panel => InventoryController.InvController;

        /// <summary>A returning player (first-time experience ended) in the Kingdom.</summary>
        private static string BootReturningPlayer()
        {
            string data = Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());
            BootTests.BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Kingdom" && GameHost.CurrentState == GameState.Kingdom, 3000), "reached the Kingdom");
            return data;
        }

        /// <summary>A returning player taps the castle button and waits for the building mode.</summary>
        private static string EnterBuilding()
        {
            string data = BootReturningPlayer();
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

        /// <summary>What a tap on the item's cell and then on the grid cell does (the pointer down over each).</summary>
        private static void Place(string itemName, int y, int x)
        {
            Cell(itemName).PointerDown();
            Cell(itemName).PointerUp();
            GridCell(y, x).OnActivate();
            Engine.Run(2);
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
            Assert.True(Panel.isActiveAndEnabled, $"inventory panel shown {Panel.gameObject.activeSelf} {Panel.transform.parent.gameObject.activeSelf} {Panel.enabled} {Panel.transform.parent.name}");
            // The starting inventory: 4 wood blocks, 3 of them in the first castle; one catapult, on its tower top.
            Assert.Equal("x1", Cell("WoodT1").GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == "Quantity").text);
            Assert.Equal(0, Free("CatapultT1"));
            Assert.NotNull(GameObject.Find("Cell_0_0"));
            Assert.NotNull(GameObject.Find("Item_WoodT1"));
        }
    }
}
