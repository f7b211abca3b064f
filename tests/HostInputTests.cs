using SiegeCastles.Host;
using UnityEngine.StandIn;
using Xunit;

namespace SiegeCastles.Tests
{
    /// <summary>The host's pointer reaches the game's own input code.</summary>
    public class HostInputTests
    {
        [Fact]
        public void PressingABuiltBuildingOnTheIslandOpensItsTaskList()
        {
            BootTests.BootReturningPlayerToKingdom();
            KingdomController kingdom = KingdomStateManager.Instance.KingdomController;
            kingdom.GetBuilding(BuildingType.Farm).BuildingData.Tier = 1; // a player whose farm is built
            kingdom.UpdateKingdomView();
            KingdomTaskListController taskList = kingdom.KingdomCanvasController.KingdomTaskListController;
            Assert.False(taskList.gameObject.activeSelf);

            bool pressed = false;
            Assert.True(Engine.RunUntil(() => pressed = pressed || GameHost.Press("Farm"), 100), "the farm is on the island");
            Engine.Run(3);

            Assert.True(taskList.gameObject.activeSelf);
            Assert.Same(kingdom.GetBuilding(BuildingType.Farm), GameHost.Get(taskList, "_targetBuildingController"));
        }
    }
}
