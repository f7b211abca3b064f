using SiegeCastles.Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>Tutorial 2 of TutorialKingdomManagerFirstTime (the Forge and a guided merge), through the host.</summary>
    public class Tutorial2Tests
    {
        [Fact]
        public void AtPower200TheForgeIsBuiltAndTheFingerLeadsThroughAMergeToTheEndOfTutorial2()
        {
            string data = BootTests.BootReturningPlayerToKingdom();
            TutorialManager tutorial = GenericManager<TutorialManager>.Instance;
            Assert.Equal(TutorialState.Tutorial2State0, tutorial.TutorialState);
            GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel = 10; // the power limit grows with the level (100 at level 1)
            GenericManager<InventoryManager>.Instance.AddRoomBlock(2, BlockMaterial.IronT4);
            GenericManager<InventoryManager>.Instance.AddRoomBlock(3, BlockMaterial.StoneT1);

            // Power 50 + 2 × 140: the Forge is built and Tutorial2Dialogue1 starts.
            Do("CastleButtonPressed", 300);
            Do("drag Item_IronT4 Cell_0_0");
            Do("drag Item_IronT4 Cell_1_0");
            Assert.True(Engine.RunUntil(() => tutorial.TutorialState == TutorialState.Tutorial2State1, 60), "Tutorial2Dialogue1");
            Assert.Equal(1, GenericManager<KingdomManager>.Instance.KingdomData.Buildings[3].Tier);
            for (int i = 0; i < 5; i++)
            {
                Do("press");
            }

            // The finger points at the wood blocks (3 added), the merge button, then the popup's Close after the merge. The raycast
            // blocker catches the presses: the stone cell is not selected, and the tutorial's own raycast under it finds the wood
            // cell it waits for (the host's cells share one place on the screen).
            Assert.True(Engine.RunUntil(() => tutorial.TutorialState == TutorialState.None, 60), "finger on a WoodT1 cell");
            Do("press Item_StoneT1");
            Do("press MergeButtonPressed");
            Assert.Equal(TutorialState.Tutorial2State5, tutorial.TutorialState);
            Do("Merge");
            Assert.True(Engine.RunUntil(() => tutorial.TutorialState == TutorialState.None, 200), "merge ready");
            Do("press Close");
            Assert.NotNull(GameObject.Find("Item_WoodT2"));
            Assert.Null(GameObject.Find("Item_StoneT2"));

            // Tutorial2Dialogue2; the next start in the builder marks tutorial 2 completed.
            Assert.Equal(TutorialState.Tutorial2State8, tutorial.TutorialState);
            for (int i = 0; i < 5; i++)
            {
                Do("press");
            }
            Assert.Equal(TutorialState.None, tutorial.TutorialState);
            Assert.False(GenericManager<PlayerManager>.Instance.PlayerData.Tutorial2Completed);
            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Do("CastleButtonPressed", 300);
            Assert.True(Engine.RunUntil(() => GenericManager<PlayerManager>.Instance.PlayerData.Tutorial2Completed, 100), "Tutorial2Completed");
            Assert.Equal(TutorialState.None, GenericManager<TutorialManager>.Instance.TutorialState);
        }
    }
}
