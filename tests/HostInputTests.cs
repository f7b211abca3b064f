using System.Collections.Generic;
using System.Linq;
using SiegeCastles.Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>The host's pointer reaches the game's own input code; host lines are carried out as Unity's player meets them.</summary>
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

        [Fact]
        public void AnExceptionInAGameCallbackIsLoggedAndTheRunGoesOn()
        {
            BootReturningPlayerToKingdom();
            var exceptions = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;

            Do("CastleButtonPressed", 300);
            foreach (var (cell, ordersTab) in new[] { ("Cell_1_1", "TabPressed(4)"), ("Cell_1_3", "press TabPressed(4)") })
            {
                GenericManager<InventoryManager>.Instance.AddWeapon(1, 1, TowerTopArmStatus.Ballista);
                Do("TabPressed(2)");
                Do("drag Item_BallistaT1 " + cell); // the last ballista placed: the orders tab then throws in the game's code
                Do(ordersTab);
            }
            Application.logMessageReceived -= log;

            Assert.Equal(2, exceptions.Count(text => text.StartsWith("NullReferenceException")));
            Do("press GoToKingdom");
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 600), "back in the Kingdom");
            Assert.Contains(GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms,
                room => room != null && room.ArmStatus == TowerTopArmStatus.Ballista && room.X == 3);
        }

        [Fact]
        public void ACardPickedByItsTextFromTheBuildingListBuildsThatBuilding()
        {
            BootReturningPlayerToKingdom();
            KingdomController kingdom = KingdomStateManager.Instance.KingdomController;

            Do("KingdomButton");
            Do("OnClick Tavern");
            Do("SubpanelAcceptClicked");

            Assert.Equal(JobType.BuildingTierUpgrade, kingdom.GetBuilding(BuildingType.Tavern).ActiveJob?.JobType);
            Assert.Null(kingdom.GetBuilding(BuildingType.Farm).ActiveJob);
        }
    }
}
